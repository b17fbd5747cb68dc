/*
 * Holds the dance, camera, lip and beat data of one OMM file together with its music file path and
 * settings, and reads and writes them in a binary layout. The file starts with the three bytes of
 * "omm", then a length-prefixed header holding a version, the music path, the OMM path and a
 * settings block, then a compressed body made of typed blocks, each an Int32 type, an Int32 length
 * and its data. The loading constructor calls readFromStream, which fills the lists, and then
 * tries to find the music file again if it has moved. Write calls the write helpers to produce the
 * blocks that readFromStream dispatches on. CreateSongInformation and CreateLanroviaPlayableObject
 * turn the loaded data into objects for playback, and CmOmmSettings is the text-serialized
 * settings part of the header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CTUtilCLR;
using Lanrovia.Common.Song;
using Lanrovia.Common.Model;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.CameraWork;
using Lanrovia.Common.CommonFormats;

namespace Lanrovia.Common.DataManager
{
    /// <summary>
    /// OMMファイルを表すクラスです。
    /// </summary>
    public class CmOmmFile
    {
        #region 公開プロパティ

        /// <summary>
        /// OMMファイルの名前。
        /// OpenMusicMotionファイルはこの値をファイル保存先として用います。
        /// </summary>
        public String OmmFileName = "";

        /// <summary>
        /// 音楽データが存在するファイルの、絶対パスです。
        /// </summary>
        public String MusicFileAbsolutePath = "";

        /// <summary>
        /// ダンスフレームレートです。
        /// </summary>
        public Double DanceFrameRate = 15.0;
        /// <summary>
        /// Exposed both as this public field and through Beats, so both names share one list;
        /// readBeats appends to it and writeBeats writes it out.
        /// </summary>
        public List<BeatInfo> beats = new List<BeatInfo>();
        /// <summary>
        /// Filled line by line by readSetting and written as text by writeSetting;
        /// CreateSongInformation passes its MusicFileHash on to the song.
        /// </summary>
        private CmOmmSettings settings = new CmOmmSettings();

        /// <summary>
        /// ダンスのビートです。
        /// </summary>
        public List<BeatInfo> Beats
        {
            get { return beats; }
        }

        /// <summary>
        /// OMMファイルの設定情報です。
        /// </summary>
        public CmOmmSettings Settings
        {
            get { return settings; }
        }
        /// <summary>
        /// These lists are created once per instance and are only filled or cleared, never
        /// reassigned, so references returned by the properties below stay valid after loading.
        /// </summary>
        private List<CameraWorkContainer> cameraWorks = new List<CameraWorkContainer>();
        private List<DancePose> poses = new List<DancePose>();
        private List<CmLip> lips = new List<CmLip>();

        /// <summary>
        /// カメラワークです。
        /// </summary>
        public List<CameraWorkContainer> CameraWorks
        {
            get { return cameraWorks; }
        }

        /// <summary>
        /// ダンスです。
        /// </summary>
        public List<DancePose> Poses
        {
            get { return poses; }
        }

        /// <summary>
        /// リップです。
        /// </summary>
        public List<CmLip> Lips
        {
            get { return lips; }
        }

        /// <summary>
        /// Path of the music file relative to the directory of OmmFileName, as computed by
        /// Api.GetRelativePath; the loading constructor uses it to find a music file that moved
        /// together with the OMM file.
        /// </summary>
        public String RelativeMusicFilePath
        {
            get
            {
                // Returns an empty string when either path is empty, since no relative path can be
                // formed without both.
                if (String.IsNullOrEmpty(MusicFileAbsolutePath) || String.IsNullOrEmpty(OmmFileName))
                {
                    return "";
                }
                else
                {
                    return Api.GetRelativePath(Path.GetDirectoryName(OmmFileName), MusicFileAbsolutePath);
                }
            }
        }
        #endregion

        /// <summary>
        /// デフォルトのコンストラクタです。
        /// </summary>
        public CmOmmFile()
        {
        }

        /// <summary>
        /// ファイル名を指定して OmmFile クラスを初期化します。
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <param name="camCtrl">カメラコントローラ</param>
        public CmOmmFile(String fileName, CtCameraController camCtrl)
            : this(fileName, camCtrl, false)
        {
        }

        /// <summary>
        /// ファイル名を指定して OmmFile クラスを初期化します。
        /// </summary>
        /// <param name="fileName">ファイル名。</param>
        /// <param name="camCtrl">カメラコントローラ。</param>
        /// <param name="replaceOmmFileName">読み込んだファイルから、OMMファイル名を書き換えるかどうか。</param>
        public CmOmmFile(String fileName, CtCameraController camCtrl, Boolean replaceOmmFileName)
        {
            // The stream is read completely before the path fixing below, because that step needs
            // the music and OMM paths stored in the file header.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                readFromStream(fs, camCtrl);
            }

            // Path fixing is only attempted when the header held both paths; if readFromStream
            // stopped early on a newer version, both stay empty and this block is skipped.
            if (!String.IsNullOrEmpty(MusicFileAbsolutePath) && !String.IsNullOrEmpty(OmmFileName))
            {
                // A differing name means the file was opened from a path other than the one
                // recorded when it was written, for example a copied or moved file.
                if (!fileName.Equals(this.OmmFileName))
                {
                    //相対ファイルパスの解決を試みる
                    if (!File.Exists(MusicFileAbsolutePath))
                    {
                        // First attempt: take the music path relative to the recorded OMM
                        // directory and resolve it against the directory actually opened, so a
                        // folder holding both files can be moved as a whole.
                        string relativePath = RelativeMusicFilePath;
                        string directoryPath = Path.GetDirectoryName(fileName);
                        string filePath = Api.GetAbsolutePath(directoryPath, relativePath);
                        if (File.Exists(filePath))
                        {
                            MusicFileAbsolutePath = filePath;
                        }
                        else
                        {
                            // Second attempt: look for a file with the same name directly beside
                            // the opened OMM file; if neither exists, MusicFileAbsolutePath keeps
                            // the recorded value.
                            filePath = Path.Combine(directoryPath, Path.GetFileName(MusicFileAbsolutePath));
                            if (File.Exists(filePath))
                            {
                                MusicFileAbsolutePath = filePath;
                            }
                        }
                    }
                    // Only when asked, the recorded OMM name is replaced with the path actually
                    // opened, so a later RelativeMusicFilePath or CreateLanroviaPlayableObject
                    // uses the new location.
                    if (replaceOmmFileName)
                    {
                        OmmFileName = fileName;
                    }
                }
                else
                {

                    //相対ファイルパスの解決を試みる
                    if (!File.Exists(MusicFileAbsolutePath))
                    {
                        // With the recorded and opened names equal, the only fallback is a file of
                        // the same name in the OMM file's directory.
                        string directoryPath = Path.GetDirectoryName(OmmFileName);
                        string filePath = Path.Combine(directoryPath, Path.GetFileName(MusicFileAbsolutePath));
                        if (File.Exists(filePath))
                        {
                            MusicFileAbsolutePath = filePath;
                        }
                        else
                        {
                            filePath = Path.Combine(directoryPath, Path.GetFileName(MusicFileAbsolutePath));
                            if (File.Exists(filePath))
                            {
                                MusicFileAbsolutePath = filePath;
                            }
                        }
                    }
                }
            }
        }

        #region 書き込み関係

        /// <summary>
        /// OMMファイルを書き込みます。
        /// </summary>
        /// <param name="fileName">ファイル名。</param>
        public void Write(String fileName)
        {
            // FileMode.Create truncates an existing file before writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                // Set before serializing so the header records the path being written to.
                OmmFileName = fileName;
                Write(fs);
            }
        }

        /// <summary>
        /// OMMファイルを書き込みます。
        /// </summary>
        /// <param name="stream">書き込み対象となるストリーム。</param>
        public void Write(Stream stream)
        {
            // Locking on the instance keeps another Write or readFromStream on the same object
            // from running during this one.
            lock (this)
            {
                // Disposing the BinaryWriter also closes the given stream, so a caller's stream
                // cannot be used after Write returns.
                using (BinaryWriter bw = new BinaryWriter(stream))
                {
                    // Each character is written as one byte, giving the three signature bytes that
                    // readFromStream skips with ReadBytes(3).
                    string sign = "omm";
                    for (int i = 0; i < sign.Length; i++)
                    {
                        bw.Write((byte)sign[i]);
                    }

                    float version = 1.0f;

                    // The header is built in its own MemoryStream first so its byte length can be
                    // written before it; readFromStream reads that Int32 and then exactly that
                    // many bytes.
                    MemoryStream msHeader = new MemoryStream();
                    using (BinaryWriter bwObject = new BinaryWriter(msHeader))
                    {
                        bwObject.Write(version);
                        ModelWriter.WriteString(bwObject, MusicFileAbsolutePath);
                        ModelWriter.WriteString(bwObject, OmmFileName);

                        // Adds the Option block inside the header, which readSetting expects right
                        // after the two path strings.
                        writeSetting(bwObject);
                    }
                    // ToArray still works on a closed MemoryStream, so the bytes can be taken
                    // after closing.
                    msHeader.Close();
                    byte[] headerData = msHeader.ToArray();
                    bw.Write(headerData.Length);
                    bw.Write(headerData);

                    MemoryStream msCompressed;
                    using (MemoryStream msObject = new MemoryStream())
                    using (BinaryWriter bwObject = new BinaryWriter(msObject))
                    {
                        // Blocks are written as beats, camera, dance, lips; the reader dispatches
                        // on each block's type value rather than on its position.
                        writeBeats(bwObject);
                        writeCameraWorks(bwObject);
                        writeDance(bwObject);
                        writeLips(bwObject);

                        msObject.Close();
                        byte[] objectDataBefore = msObject.ToArray();
                        // The whole body is compressed as one buffer; its compressed length, then
                        // its uncompressed length, then the compressed bytes follow, and the
                        // reader uses only the compressed length.
                        msCompressed = Api.CompresStream(objectDataBefore);
                        msCompressed.Close(); 
                        byte[] objectData = msCompressed.ToArray();
                        bw.Write(objectData.Length);
                        bw.Write(objectDataBefore.Length);
                        bw.Write(objectData);
                    }
                }
            }
        }
        /// <summary>
        /// Writes the Option type value, then an Int32 length and a payload made of a 1.0 version
        /// float and the settings as one string.
        /// </summary>
        private void writeSetting(BinaryWriter obw)
        {
            obw.Write((int)OmmDataType.Option);

            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            float version = 1.0f;
            bw.Write(version);

            using (StringWriter sw = new StringWriter())
            {
                // Settings go in as the text Api.SaveSettingParams produces; readSetting feeds it
                // back line by line to Api.LoadSettingParams.
                Api.SaveSettingParams(Settings, sw, "OMM Setting Write");
                ModelWriter.WriteString(bw, sw.ToString());
            }
            bw.Close();
            ms.Close();
            byte[] data = ms.ToArray();
            obw.Write(data.Length);
            obw.Write(data);
        }
        private void writeCameraWorks(BinaryWriter obw)
        {
            // The camera block is written even for an empty list, as a version and a count of
            // zero.
            obw.Write((int)OmmDataType.Camera);

            MemoryStream msData = new MemoryStream();
            using (BinaryWriter bw = new BinaryWriter(msData))
            {
                float version = 1.0f;
                bw.Write(version);
                bw.Write(cameraWorks.Count);

                foreach (CameraWorkContainer cw in cameraWorks)
                {
                    cw.WriteToBinary(bw);
                }
            }

            msData.Close();
            byte[] data = msData.ToArray();
            obw.Write(data.Length);
            obw.Write(data);
        }
        private void writeDance(BinaryWriter obw)
        {
            // With no poses, no Dance block is written at all, because the bone name list is taken
            // from the first pose.
            if (poses.Count == 0) return;
            obw.Write((int)OmmDataType.Dance);

            MemoryStream msData = new MemoryStream();
            using (BinaryWriter bw = new BinaryWriter(msData))
            {
                float version = 1.0f;
                bw.Write(version);

                // Every pose is written with its rotations in the bone order of the first pose,
                // looked up by name through pose[boneName]; readDance rebuilds each pose from this
                // one name list.
                string[] boneNames = poses[0].BoneNames;
                bw.Write(boneNames.Length);
                foreach (string boneName in boneNames)
                {
                    ModelWriter.WriteString(bw, boneName);
                }
                bw.Write(poses.Count);
                foreach (DancePose pose in poses)
                {
                    // Each pose record is an Int32 foot state, the body position vector and then
                    // X, Y, Z, W per bone, which readDance reads back as four Singles in that
                    // order.
                    DancePoseFootState footState = pose.FootState;
                    CtVector3D bodyState = pose.BodyPosition;

                    bw.Write((int)footState);
                    ModelWriter.WriteVector3(bw, bodyState);
                    foreach (string boneName in boneNames)
                    {
                        BoneState state = pose[boneName];
                        CtQuaternion rot = state.Rotate;
                        bw.Write(rot.X);
                        bw.Write(rot.Y);
                        bw.Write(rot.Z);
                        bw.Write(rot.W);
                    }
                }
            }

            msData.Close();
            byte[] data = msData.ToArray();
            obw.Write(data.Length);
            obw.Write(data);
        }
        private void writeLips(BinaryWriter obw)
        {
            // Lip data is stored under the Face block type; readFromStream sends Face blocks to
            // readLips.
            obw.Write((int)OmmDataType.Face);

            MemoryStream msData = new MemoryStream();
            using (BinaryWriter bw = new BinaryWriter(msData))
            {
                float ver = 1.0f;
                bw.Write(ver);

                bw.Write(lips.Count);
                foreach (CmLip lip in lips)
                {
                    lip.WriteToBinary(bw);
                }
            }

            msData.Close();
            byte[] data = msData.ToArray();
            obw.Write(data.Length);
            obw.Write(data);
        }

        /// <summary>
        /// Each beat is stored as Time, BeatIndex, BeatNumber; readBeats reads them back as a
        /// Single and two Int32 values in the same order.
        /// </summary>
        private void writeBeats(BinaryWriter obw)
        {
            obw.Write((int)OmmDataType.Beat);

            MemoryStream msData = new MemoryStream();
            BinaryWriter bw= new BinaryWriter(msData) ;
                float version = 1.0f;
                bw.Write(version);

                bw.Write(this.Beats.Count);
                foreach (BeatInfo b in this.Beats)
                {
                    bw.Write(b.Time);
                    bw.Write(b.BeatIndex);
                    bw.Write(b.BeatNumber);
                }
                // Closing bw flushes it into msData before ToArray takes the bytes.
                bw.Close();
            

            msData.Close();
            byte[] data = msData.ToArray();
            obw.Write(data.Length);
            obw.Write(data);
        }
        #endregion

        #region 読み込み関係

        /// <summary>
        /// ストリームから OMM ファイルを読み込みます。
        /// </summary>
        /// <param name="stream">ストリーム データ。</param>
        /// <param name="camCtrl">カメラ コントローラ。</param>
        private void readFromStream(Stream stream, CtCameraController camCtrl)
        {
            // Locked on the instance like Write, so the two do not interleave on one object.
            lock (this)
            {
                //現在のバージョン
                const float version = 1.0f;
                using (BinaryReader br = new BinaryReader(stream))
                {
                    // Skips the three signature bytes without checking them.
                    br.ReadBytes(3);//ヘッダ部
                    int objectLen = br.ReadInt32();//オブジェクトの長さ

                    // The header is read as a length-prefixed slice, so it is parsed from a
                    // separate stream and the outer reader lands exactly at the body.
                    using (MemoryStream msObject = new MemoryStream(br.ReadBytes(objectLen)))
                    using (BinaryReader brObject = new BinaryReader(msObject))
                    {
                        float ver = brObject.ReadSingle();
                        // A header version above 1.0 shows an error dialog and stops reading,
                        // leaving paths, settings and lists as they were before the call.
                        if (ver > version)
                        {
                            LanroviaErrorManager.ShowErrorDialog(UI.LanroviaUIResourceManager.GetText("このバージョンのOMMには対応していません。"));
                            return;
                        }

                        // Fields are read in the order Write stored them: music path, OMM path,
                        // then the settings block.
                        MusicFileAbsolutePath = ModelReader.ReadString(brObject);
                        OmmFileName = ModelReader.ReadString(brObject);
                        readSetting(brObject);
                    }

                    // Only the compressed length is needed to slice the body; the uncompressed
                    // length is read just to move past it.
                    var length = br.ReadInt32();//圧縮後の長さ
                    br.ReadInt32();//圧縮前の長さ

                    using (MemoryStream msObject = new MemoryStream(Api.Decompress(br.ReadBytes(length)).ToArray()))
                    using (BinaryReader brObject = new BinaryReader(msObject))
                    {
                        // Reads blocks until PeekChar returns -1 at the end of the decompressed
                        // body.
                        while (brObject.PeekChar() > -1)
                        {
                            int dataType = brObject.ReadInt32();
                            int dataLen = brObject.ReadInt32();//データの長さ

                            // Each block's data is sliced out by its length before dispatch, so a
                            // block type with no case below is skipped without disturbing the next
                            // one.
                            using (MemoryStream msData = new MemoryStream(brObject.ReadBytes(dataLen)))
                            using (BinaryReader brData = new BinaryReader(msData))
                            {
                                switch ((OmmDataType)dataType)
                                {
                                    case OmmDataType.Dance:
                                        readDance(brData);
                                        break;

                                    case OmmDataType.Camera:
                                        // Camera works are cleared before reading, whereas dance
                                        // poses, lips and beats are appended to whatever the lists
                                        // already hold.
                                        cameraWorks.Clear();
                                        readCameraWorks(brData, camCtrl);
                                        break;

                                    case OmmDataType.Face:
                                        readLips(brData);
                                        break;
                                    case OmmDataType.Beat:
                                        readBeats(brData);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the settings block from the header; its bytes are consumed even when the type is
        /// not Option, so the header position stays correct.
        /// </summary>
        private void readSetting(BinaryReader hbr)
        {
            int dataType = hbr.ReadInt32();
            int dataLen = hbr.ReadInt32();//データの長さ
            byte[] data = hbr.ReadBytes(dataLen);
            if (((OmmDataType)dataType) == OmmDataType.Option)
            {
                using (MemoryStream ms = new MemoryStream(data))
                using (BinaryReader br = new BinaryReader(ms))
                {
                    // Skips the settings version.
                    br.ReadSingle();
                    StringReader sr = new StringReader(ModelReader.ReadString(br));
                    // Each text line is loaded on its own; a line that throws shows an error
                    // dialog with the line and the message, and the remaining lines are still
                    // loaded.
                    while (sr.Peek() > -1)
                    {
                        string line = sr.ReadLine();
                        try
                        {
                            Api.LoadSettingParams(settings, line, "Load Omm Setting");
                        }
                        catch (Exception e)
                        {
                            LanroviaErrorManager.ShowErrorDialog(line + "\r\n" + e.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the layout writeDance produces: version, bone name count and names, pose count,
        /// then per pose the foot state, body position and one quaternion per bone.
        /// </summary>
        private void readDance(BinaryReader br)
        {
            br.ReadSingle();//バージョン

            string[] boneNames = new string[br.ReadInt32()];
            for (int i = 0; i < boneNames.Length; i++)
            {
                boneNames[i] = ModelReader.ReadString(br);
            }

            int count = br.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                int footstate = br.ReadInt32();
                CtVector3D bodyPos = ModelReader.ReadVector3(br);
                List<BoneState> bones = new List<BoneState>();

                foreach (string boneName in boneNames)
                {
                    BoneState state = new BoneState();
                    state.Rotate = new CtQuaternion()
                    {
                        X = br.ReadSingle(),
                        Y = br.ReadSingle(),
                        Z = br.ReadSingle(),
                        W = br.ReadSingle()
                    };
                    bones.Add(state);
                }
                // Poses are built with empty skin name and skin state arrays, since the block
                // holds only bone rotations, foot state and body position.
                var pose = new DancePose(boneNames, bones.ToArray(), new string[0], new SkinState[0], bodyPos);
                pose.FootState = (DancePoseFootState)footstate;

                poses.Add(pose);
            }
        }
        private void readCameraWorks(BinaryReader br, CtCameraController camCrl)
        {
            br.ReadSingle();//バージョン
            int num = br.ReadInt32();

            for (int i = 0; i < num; i++)
            {
                // CameraWorkContainer.ReadFromBinary reads each entry and receives the camera
                // controller passed to the loading constructor.
                CameraWorkContainer cw = CameraWorkContainer.ReadFromBinary(br, camCrl);
                cameraWorks.Add(cw);
            }
        }
        private void readLips(BinaryReader br)
        {
            br.ReadSingle();//バージョンの読み飛ばし

            int num = br.ReadInt32();
            for (int i = 0; i < num; i++)
            {
                // Each CmLip reads its own record from the shared reader, so the record length
                // comes from CmLip.ReadFromBinary and has to match what CmLip.WriteToBinary wrote.
                CmLip lip = new CmLip();
                lip.ReadFromBinary(br);
                lips.Add(lip);
            }
        }

        private void readBeats(BinaryReader br)
        {
            br.ReadSingle();//バージョンの読み飛ばし

            int num = br.ReadInt32();

            for (int i = 0; i < num; i++)
            {
                BeatInfo b = new BeatInfo();

                // The read order Single, Int32, Int32 matches writeBeats.
                b.Time = (br.ReadSingle());
                b.BeatIndex = (br.ReadInt32());
                b.BeatNumber = (br.ReadInt32());

                this.beats.Add(b);
            }
        }

        #endregion
        #region その他

        /// <summary>
        /// SongInformation のインスタンスを生成します。
        /// </summary>
        /// <returns></returns>
        public SongInformation CreateSongInformation()
        {
            // OMM の分析結果に基づいて SongInformation を作成します。
            var songInfo = new SongInformation();
            // Uses the music path from the header, which the loading constructor may have
            // re-pointed to a file it found.
            songInfo.MusicFileName = MusicFileAbsolutePath;
            // The file name without extension is the song name unless the decoder's file
            // information below supplies a title.
            songInfo.SongName = Path.GetFileNameWithoutExtension(MusicFileAbsolutePath);
            songInfo.SetFileHash(this.Settings.MusicFileHash);

            //音楽ファイルをデコードして、Waveデータを得ます。
            string extension = Path.GetExtension(MusicFileAbsolutePath).ToLower();
            // The decoder is chosen by the lower-cased extension; with no decoder for it, decoding
            // and tag reading are skipped and only path, name, hash and beats are set.
            IAudioDecoder decoder = AudioDecoderManager.Manager.GetDecoder(extension);
            if (decoder != null)
            {
                const int freqency = 44100;
                try
                {
                    // A decode failure is logged, not thrown, and the method still goes on to read
                    // the file information.
                    decoder.Decode(MusicFileAbsolutePath, 1, freqency, 16);
                }
                catch (Exception e)
                {
                    LanroviaErrorManager.WriteError("Fail to decode file\r\n" + decoder.DecoderName, e);
                }
                try
                {
                    // On success Title replaces the file-name based SongName and Album and Artist
                    // are set; on failure it is logged and the earlier values stay.
                    AudioFileInformation fileInfo = decoder.LoadInformation(MusicFileAbsolutePath);
                    songInfo.SongName = fileInfo.Title;
                    songInfo.Album = fileInfo.Album;
                    songInfo.Artist = fileInfo.Artist;
                }
                catch (Exception e)
                {
                    LanroviaErrorManager.WriteError("Fail to load audio file information\r\n" + decoder.DecoderName, e);
                }
            }
            // Beats are copied from the OMM list, then sorted by Time: Math.Sign of the difference
            // gives -1, 0 or 1, so for times 2.0 and 1.5 the comparison returns 1 and the 1.5 beat
            // comes first.
            songInfo.Beats.AddRange(beats);
            songInfo.Beats.Sort( // アサインだと順番が狂うので、その場で Sort する。
                (BeatInfo b0,BeatInfo b1)=> {return Math.Sign(b0.Time - b1.Time);}
                );

            //分析結果を利用します。
            songInfo.Initalize(false);

            return songInfo;
        }
        public LanroviaPlayableObject CreateLanroviaPlayableObject()
        {
            // Pairs the song built from this file with OmmFileName as the dance and camera work
            // file, so OmmFileName should hold the path of the file on disk.
            return new LanroviaPlayableObject
            {
                SongInformation=this.CreateSongInformation(),
                DanceAndCamWorkFilePath=this.OmmFileName,
            };
        }
        #endregion
    }
    /// <summary>
    /// OMMファイルの設定情報です。
    /// </summary>
    public class CmOmmSettings
    {
        /// <summary>
        /// 音楽ファイルの時間（秒）です。
        /// </summary>
        public Double Duration = 0.0;
        
        /// <summary>
        /// 書き出し時のアプリケーション名です。
        /// </summary>
        public String WriteApplication = "";
        /// <summary>
        /// 書き出し時のアプリケーションのバージョンです。
        /// </summary>
        public String WriteApplicationVersion="";

        /// <summary>
        /// 使用した音楽ファイルのハッシュです。
        /// </summary>
        public String MusicFileHash = "";
    }
}
