/*
 * Keeps one shared registry that maps file extensions, stored lowercased, to audio decoders,
 * reached through a single instance created on first use. Registering, removing, looking up and
 * listing all lock the same dictionary, so calls from several threads see consistent contents.
 * ReleaseResources asks each registered decoder to free its resources and then empties the
 * registry, so decoders must be registered again before any further lookup can succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanrovia.Common.Song
{
    /// <summary>
    /// 音声デコーダーを管理するクラス
    /// </summary>
    public class AudioDecoderManager
    {
        /// <summary>
        /// Every method lowercases the extension before using it as a key, so ".MP3" and ".mp3"
        /// share one entry; a null extension throws when it is lowercased.
        /// </summary>
        private Dictionary<string, IAudioDecoder> audioDecoders = new Dictionary<string, IAudioDecoder>();

        private static AudioDecoderManager decManager;
        public static AudioDecoderManager Manager
        {
            get
            {
                // Created lazily on the first read of Manager; the private constructor keeps other
                // code from making a second instance.
                if (decManager == null)
                {
                    decManager = new AudioDecoderManager();
                }
                return decManager;
            }
        }

        private AudioDecoderManager()
        {
            
        }

        /// <summary>
        /// 音声デコーダーを指定の拡張子で登録する。
        /// </summary>
        /// <param name="ext">入力ファイルタイプ</param>
        /// <param name="decoder">音声デコーダー</param>
        public void RegisterAudioDecoder(string ext, IAudioDecoder decoder)
        {
            lock (audioDecoders)
            {
                // Registering an extension that already exists replaces the earlier decoder
                // instead of failing as Add would on a duplicate key.
                if (audioDecoders.ContainsKey(ext.ToLower()))
                {
                    audioDecoders[ext.ToLower()] = decoder;
                }
                else
                {
                    audioDecoders.Add(ext.ToLower(), decoder);
                }
            }
        }

        /// <summary>
        /// 指定した拡張子の音声デコーダーを除去する
        /// </summary>
        public void UnRegisterAudioDecoder(string ext)
        {
            lock (audioDecoders)
            {
                if (audioDecoders.ContainsKey(ext.ToLower()))
                {
                    audioDecoders.Remove(ext.ToLower());
                }
            }
        }

        /// <summary>
        /// 指定した拡張へのIAudioDecoderを取得する
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public IAudioDecoder GetDecoder(string ext)
        {
            IAudioDecoder dec = null;
            lock (audioDecoders)
            {
                // TryGetValue leaves dec null when nothing is registered, so callers get null
                // rather than an exception for an unknown extension.
                audioDecoders.TryGetValue(ext.ToLower(), out dec);
            }
            return dec;
        }

        /// <summary>
        /// 対応可能ファイルかを判定する
        /// </summary>
        public bool IsSupportedAudioFile(string ext)
        {
            lock (audioDecoders)
            {
                return audioDecoders.ContainsKey(ext.ToLower());
            }
        }


        /// <summary>
        /// サポート可能な拡張子を列挙する
        /// </summary>
        /// <returns></returns>
        public string[] GetSupportedAudioFileExtensions()
        {
            var extensions = new List<string>();
            lock (audioDecoders)
            {
                // The keys are copied while the lock is held, so the returned array is a snapshot
                // that later registrations do not change.
                extensions.AddRange(audioDecoders.Keys);
            }
            return extensions.ToArray();
        }

        public void ReleaseResources()
        {
            lock (audioDecoders)
            {
                // Each decoder is released before the map is cleared; afterwards GetDecoder
                // returns null and IsSupportedAudioFile returns false for every extension.
                foreach (var d in audioDecoders.Values)
                {
                    d.ReleaseResources();
                }

                audioDecoders.Clear();
            }
        }
    }
}
