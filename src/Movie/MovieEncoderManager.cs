/*
 * Keeps a process-wide registry of movie encoders, reached through Manager and created on first
 * access. Registration and removal lock the list and ignore duplicates or unknown encoders.
 * ReleaseResources asks each registered encoder to release its own resources and then empties the
 * registry, so encoders must be registered again before reuse.
 */
using System;
using System.Collections.Generic;

namespace Lanrovia.Common.Movie
{
    public class MovieEncoderManager
    {
        private static MovieEncoderManager encManager = null;

        public static MovieEncoderManager Manager
        {
            get
            {
                if (encManager == null)
                {
                    encManager = new MovieEncoderManager();
                }
                return encManager;
            }
        }

        List<IMovieEncoder> movieEncoders = new List<IMovieEncoder>();

        private MovieEncoderManager()
        {
        }

        public void RegisterMovieEncoder(IMovieEncoder encoder)
        {
            lock (movieEncoders)
            {
                // Contains uses the encoder's equality, so one encoder is held at most once.
                if (!movieEncoders.Contains(encoder))
                {
                    movieEncoders.Add(encoder);
                }
            }
        }
        public void UnRegisterMovieEncoder(IMovieEncoder encoder)
        {
            lock (movieEncoders)
            {
                if (movieEncoders.Contains(encoder))
                {
                    movieEncoders.Remove(encoder);
                }
            }
        }

        public int EncoderCount
        {
            get { return movieEncoders.Count; }
        }

        /// <summary>
        /// Indexes follow registration order; an out-of-range index throws.
        /// </summary>
        public IMovieEncoder GetEncoder(int index)
        {
            return movieEncoders[index];
        }
        public IMovieEncoder this[int index]
        {
            get { return GetEncoder(index); }
        }

        public void ReleaseResources()
        {
            lock (movieEncoders)
            {
                foreach (IMovieEncoder enc in movieEncoders)
                {
                    enc.ReleaseResources();
                }
                movieEncoders.Clear();
            }
        }
    }
}
