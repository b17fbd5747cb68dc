#!/usr/bin/env bash
# Installs what a new machine lacks, builds the example program and runs it under Mono.
# An .mp3 path given as the argument becomes the .omm's music; without one the test MP3 is used.
set -euo pipefail
args=()
if [ $# -gt 0 ]; then args=("$(realpath "$1")"); fi
cd "$(dirname "$0")"
if ! command -v mono >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel
fi
dotnet build example/Example.csproj -nologo -v q
MONO_IOMAP=all mono example/bin/Example.exe "${args[@]}"
