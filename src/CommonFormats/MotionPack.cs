using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using System.Drawing;//for thumnail

using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.UI;

namespace Lanrovia.Common.CommonFormats
{
    [DataContract()]
    public class MotionPack
    {
        #region static member
        /// <summary>
        /// Shared by every pack; IsCryptLocked compares each pack's user name with this provider's
        /// UserName.
        /// </summary>
        private static IMotionPackUserInfoProvider userInfoProvider = null;
        #endregion

        #region private member
        private string fileName = "";
        private List<ModelStringData> packNames = new List<ModelStringData>();
        private List<ModelStringData> packDescriptions = new List<ModelStringData>();
        private List<IDanceMotionLeaf> motions = new List<IDanceMotionLeaf>();
        private float formatVersion = 1.0F;
        private float packVersion = 1.0F;
        private List<string> copyrights = new List<string>();
        private bool isRemovable = true;
        private MotionPackUserInfo userInfo = null;
        #endregion

        #region public member
        /// <summary>
        /// Filled by the caller before WriteBodyForMoPkgWithMVH; each file becomes one type 0
        /// container holding its whole bytes.
        /// </summary>
        public List<string> writeMotionFileNames = new List<string>();
        /// <summary>
        /// Each stream's full contents, taken with ToArray, become one type 0 container, written
        /// after all file-based containers.
        /// </summary>
        public List<MemoryStream> writeMemoryStream = new List<MemoryStream>();
        #endregion

        #region public property
        public static IMotionPackUserInfoProvider UserInfoProvider
        {
            get { return userInfoProvider; }
            set { userInfoProvider = value; }
        }

        public bool IsCryptPack { get { return this.userInfo != null; } }
        /// <summary>
        /// Unlocked when the pack has no user info; locked when it has one but no provider is set;
        /// otherwise unlocked only when both user names are equal, compared case-sensitively.
        /// </summary>
        public bool IsCryptLocked
        {
            get
            {
                if (this.userInfo == null) return false;

                if (MotionPack.userInfoProvider == null) return true;

                if (MotionPack.userInfoProvider.UserName.Equals(this.userInfo.UserName)) return false;

                return true;

            }
        }
        public string FileName { get { return this.fileName; } set { this.fileName = value; } }
        public List<ModelStringData> PackNames { get { return this.packNames; } set { this.packNames = value; } }
        public List<ModelStringData> PackDescriptions { get { return this.packDescriptions; } set { this.packDescriptions = value; } }
        public List<IDanceMotionLeaf> Motions { get { return this.motions; } set { this.motions = value; } }
        public float FormatVersion { get { return this.formatVersion; } set { this.formatVersion = value; } }
        private byte compressMode;
        public byte CompressMode { get { return this.compressMode; } set { this.compressMode = value; } }
        private Bitmap thumnail;
        public Bitmap Thumnail { get { return this.thumnail; } set { this.thumnail = value; } }
        public float PackVersion { get { return this.packVersion; } set { this.packVersion = value; } }
        public List<string> Copyrights { get { return this.copyrights; } set { this.copyrights = value; } }
        public bool IsRemovable { get { return this.isRemovable; } set { this.isRemovable = value; } }
        #endregion

        public MotionPack()
        {
        }

        public MotionPack(MotionPackUserInfo ui)
        {
            this.userInfo = ui;
        }

        #region public methods
        /// <summary>
        /// 指定言語のパック名を取ってくる（見つからなければ英語）
        /// </summary>
        /// <param name="langId"></param>
        /// <returns></returns>
        public string GetPackName(MchaLanguageID langId)
        {
            string packname = "";

            // Takes the first title whose language matches. A match with empty text counts as
            // missing and falls through to the English search, and the result is "" when neither
            // is found.
            foreach (ModelStringData ms in this.packNames)
            {
                if (ms.LanguageID == (int)langId)
                {
                    packname = ms.Text;
                    break;
                }
            }
            if (string.IsNullOrEmpty(packname) == true)
            {//言語見つからないので、英語話者をとってくる
                foreach (ModelStringData ms in this.packNames)
                {
                    if (ms.LanguageID == (int)MchaLanguageID.English)
                    {
                        packname = ms.Text;
                        break;
                    }
                }
            }
            return packname;
        }

        public override string ToString()
        {
            return this.GetPackName(LanroviaUIResourceManager.CurrentLanguageID);
        }

        public void WriteHeader(BinaryWriter bw, string magic)
        {
            //書きだし
            for (int i = 0; i < 5; i++)
            {
                bw.Write((System.Byte)(magic[i]));
            }
            bw.Write(this.formatVersion);
            bw.Write(packVersion);
            int numPackTitle = this.packNames.Count;
            int numMotion = this.motions.Count;

            // The motion count is written before the title count, the reverse of the order they
            // are computed in; a reader must follow this written order.
            bw.Write(numMotion);
            bw.Write(numPackTitle);

            for (int packIndex = 0; packIndex < numPackTitle; packIndex++)
            {
                bw.Write(this.packNames[packIndex].LanguageID);
                ModelWriter.WriteString(bw, this.packNames[packIndex].Text);
            }

            int numPackDescription = this.packDescriptions.Count;

            bw.Write(numPackDescription);
            for (int packIndex = 0; packIndex < numPackDescription; packIndex++)
            {
                bw.Write(this.packDescriptions[packIndex].LanguageID);
                ModelWriter.WriteString(bw, this.packDescriptions[packIndex].Text);
            }

            int numcopyrights = this.copyrights.Count;
            bw.Write(numcopyrights);
            for (int copyrightindex = 0; copyrightindex < numcopyrights; copyrightindex++)
            {

                ModelWriter.WriteString(bw, this.copyrights[copyrightindex]);
            }

            bw.Write(this.isRemovable);

            // Width 0 and height 0 mark a missing thumbnail, with no pixel data after them.
            if (this.thumnail == null)
            { //サムネールチェック nullだった時
                bw.Write(0);
                bw.Write(0);
            }
            else
            { //サムネールチェッックnullじゃなかった時
                bw.Write(this.thumnail.Width);
                bw.Write(this.thumnail.Height);

                // Pixels are written row by row, left to right, four bytes each in A, R, G, B
                // order; a 64 by 48 thumbnail adds 64*48*4 = 12288 bytes after the two size ints.
                for (int y = 0; y < this.thumnail.Height; y++)
                {
                    for (int x = 0; x < this.thumnail.Width; x++)
                    {
                        Color c = this.thumnail.GetPixel(x, y);
                        bw.Write(c.A);
                        bw.Write(c.R);
                        bw.Write(c.G);
                        bw.Write(c.B);
                    }
                }
            }

            bw.Write(this.compressMode);
            int reserve = 0;
            bw.Write(reserve);
        }

        /// <summary>
        /// MVHファイルが MPKに入る版
        /// </summary>
        /// <param name="bw">出力ストリーム。頭出し済みであること</param>
        public void WriteBodyForMoPkgWithMVH(BinaryWriter bw)
        {
            // Output order is file containers, memory stream containers, one name container per
            // motion, then analysis containers, which are skipped for motions without analysis
            // information.
            foreach (string s in this.writeMotionFileNames)
            {
                writeMVHContainer(bw, s);
            }

            foreach (MemoryStream ms in this.writeMemoryStream)
            {
                writeMVHContainer(bw, ms);
            }

            //モーションリーフタグはそれぞれ書き出されてからじゃないとうまくいかない

            //モーションのリプレゼントネームの書き出し（無いとPackメニューで結構困る）
            foreach (IDanceMotionLeaf dml in this.motions)
            {
                this.writeMotionRepresentnameContainer(bw, dml);
            }


            foreach (IDanceMotionLeaf dml in this.motions)
            {
                writeAnalyzeInformationContainer(bw, dml);
            }

            return;
        }


        /// <summary>
        /// Writes a type 0 container whose payload is the whole file; a 1000-byte file produces the
        /// ints 0 and 1000 followed by the 1000 bytes.
        /// </summary>
        private void writeMVHContainer(BinaryWriter obw, string fileName)
        {
            obw.Write(0);

            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            byte[] fsbuff = new byte[fs.Length];
            fs.Read(fsbuff, 0, fsbuff.Length);
            fs.Close();

            bw.Write(fsbuff);
            // Closing the writer also closes ms, but MemoryStream.ToArray still returns the
            // contents after the stream is closed.
            bw.Close();

            ms.Close();

            byte[] buff = ms.ToArray();

            //コンテナは大きさかいて
            //コンテナは押し込んで
            //さいごに閉めろ
            obw.Write(buff.Length);
            obw.Write(buff);
        }

        /// <summary>
        /// Same type 0 container, built from the stream's entire contents regardless of its current
        /// position.
        /// </summary>
        private void writeMVHContainer(BinaryWriter obw, MemoryStream ms)
        {
            obw.Write(0);

            byte[] buff = ms.ToArray();

            obw.Write(buff.Length);
            obw.Write(buff);
        }

        //mpkの中にmvhを入れるときに、その表記名を頭に知らせておく必要が出た
        private void writeMotionRepresentnameContainer(BinaryWriter obw, IDanceMotionLeaf dmLeaf)
        {
            //日本語、英語以外は 存在しないと考える

            obw.Write(1);

            // The payload is the leaf name and the count 2, then int 0 with the Japanese represent
            // name and int 1 with the English one, strings going through ModelWriter.WriteString.
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            int repNumb = 2;
            ModelWriter.WriteString(bw, dmLeaf.Name);
            bw.Write(repNumb);
            bw.Write(0);
            ModelWriter.WriteString(bw, dmLeaf.GetRepresentName(MchaLanguageID.Japanese));
            bw.Write(1);
            ModelWriter.WriteString(bw, dmLeaf.GetRepresentName(MchaLanguageID.English));
            bw.Close();
            ms.Close();

            byte[] buff = ms.ToArray();

            obw.Write(buff.Length);
            obw.Write(buff);
        }
        private void writeAnalyzeInformationContainer(BinaryWriter obw, IDanceMotionLeaf dmLeaf)
        {
            // A leaf with no analysis information gets no container at all, not an empty one.
            DanceMotionInformation an = dmLeaf.GetDanceMotionInformation(null);
            if (an == null) return;
            obw.Write((int)(ICommonContainerType.AnalyzeInformation));

            // The using block disposes the writer before ToArray; the payload is the leaf name
            // followed by the information's own binary form.
            MemoryStream ms = new MemoryStream();
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                ModelWriter.WriteString(bw, dmLeaf.Name);

                an.WriteToBinary(bw);
            }
            ms.Close();
            byte[] buff = ms.ToArray();

            //コンテナは大きさかいて
            //コンテナは押し込んで
            //さいごに閉めろ
            obw.Write(buff.Length);
            obw.Write(buff);
        }
        #endregion

    }
}
