#!/usr/bin/env bash
# Installs what a new machine lacks, builds the library, its stand-ins and the tests, and runs
# the tests under Mono in a virtual display.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel xvfb
fi
dotnet build tests/Lanrovia.Common.Tests.csproj -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48"
cp "$runner"/* tests/bin/
cd tests/bin
set +e
MONO_IOMAP=all xvfb-run -a mono xunit.console.exe Lanrovia.Common.Tests.dll -noshadow "$@" | tee tests.log
rc=${PIPESTATUS[0]}
set -e
# The plain closing line: passed and failed counts from the runner's summary.
awk -F'[:,]' '/Total:/ {print "xunit: " ($2-$4-$6-$8) " passed, " ($4+$6) " failed"}' tests.log
exit $rc
