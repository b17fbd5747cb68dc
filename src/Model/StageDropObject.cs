/*
 * Carries the settings for the dropping objects. The constructor fills every scalar with its
 * default. InitParams must then be called, after ObjectCount and the two enable flags are final,
 * to build the per-object random arrays. The rotation arrays and the wave arrays are each sized to
 * ObjectCount when their flag is on and set to null when it is off. doubleRange draws each bounded
 * value, and the FileFullPath setter keeps FileName in step with the path.
 */
using CTUtilCLR;
using System;
using System.IO;

namespace Lanrovia.Common.Model
{
    /// <summary>
    /// Dropping Objectの設定値です。設定はこのクラスを使用してください。
    /// </summary>
    public class StageDropObject
    {
        /// <summary>
        /// オブジェクトの最大数。デフォルトは、2048。
        /// </summary>
        public int ObjectCount { get; set; }

        /// <summary>
        /// オブジェクトの基準サイズ。デフォルトは、０．４
        /// </summary>
        public float ObjectSize { get; set; }

        /// <summary>
        /// オブジェクトの最小サイズ。デフォルトは0。
        /// </summary>
        public float ObjectSizeMinRange { get; set; }

        /// <summary>
        /// オブジェクトの最大サイズ。デフォルトは0。
        /// </summary>
        public float ObjectSizeMaxRange { get; set; }

        /// <summary>
        /// オブジェクトの作成開始の高さ。デフォルトは150
        /// </summary>
        public float ObjectCreateHeight { get; set; }

        /// <summary>
        /// オブジェクトの削除開始の高さ。デフォルトは-10
        /// </summary>
        public float ObjectDeleteHeight { get; set; }

        /// <summary>
        /// オブジェクトを非表示にする高さ。デフォルトは0
        /// </summary>
        public float ObjectGroundHeight { get; set; }

        /// <summary>
        /// オブジェクトが表示される幅、高さ、奥行きの範囲の倍率。デフォルトは100
        /// </summary>
        public float ObjectFieldScale { get; set; }

        /// <summary>
        /// オブジェクトを削除する左の位置。デフォルトは-150
        /// </summary>
        public float ObjectDeleteLeft { get; set; }

        /// <summary>
        /// オブジェクトを削除する右の位置。デフォルトは150
        /// </summary>
        public float ObjectDeleteRight { get; set; }

        /// <summary>
        /// オブジェクトを削除する手前側の位置。デフォルトは-150
        /// </summary>
        public float ObjectDeleteNear { get; set; }

        /// <summary>
        /// オブジェクトを削除する奥側の位置。デフォルトは150
        /// </summary>
        public float ObjectDeleteFar { get; set; }

        /// <summary>
        /// オブジェクトの初期セット用配列。初期セットの際に１回使用された後破棄される。
        /// </summary>
        public float[] ObjectAngles { get; set; }

        /// <summary>
        /// オブジェクトに回転を適用するかどうか。falseのとき回転しない。デフォルトはfalse。
        /// </summary>
        public bool IsEnableObjectAngle { get; set; }

        /// <summary>
        /// オブジェクトの初期セット用配列。初期セットの際に１回使用された後破棄される。
        /// </summary>
        public float[] ObjectRoteteSpeeds { get; set; }

        /// <summary>
        /// オブジェクトの回転の最小値。デフォルトは-0.06981317
        /// </summary>
        public float ObjectRotateMinSpeed { get; set; }

        /// <summary>
        /// オブジェクトの回転の最大値。デフォルトは0.06981317
        /// </summary>
        public float ObjectRotateMaxSpeed { get; set; }

        /// <summary>
        /// オブジェクトに振幅を適用するかどうか。falseのとき揺れない。デフォルトはfalse。
        /// </summary>
        public bool IsEnableAmplitude { get; set; }

        /// <summary>
        /// オブジェクトの初期セット用配列。初期セットの際に１回使用された後破棄される。
        /// </summary>
        public float[] ObjectAmplitude { get; set; }

        /// <summary>
        /// ObjectAmplitudeの最小値。デフォルトは0.1
        /// </summary>
        public float ObjectMinAmplitude { get; set; }

        /// <summary>
        /// ObjectAmplitudeの最大値。デフォルトは5
        /// </summary>
        public float ObjectMaxAmplitude { get; set; }

        /// <summary>
        /// オブジェクトの初期セット用配列。初期セットの際に１回使用された後破棄される。
        /// </summary>
        public float[] ObjectWaveSpeed { get; set; }

        /// <summary>
        /// ObjectWaveSpeedの最小値。デフォルトの0.01
        /// </summary>
        public float ObjectMinWaveSpeed { get; set; }

        /// <summary>
        /// ObjectWaveSpeedの最大値。デフォルトの0.1
        /// </summary>
        public float ObjectMaxWaveSpeed { get; set; }

        /// <summary>
        /// オブジェクトの初期セット用配列。初期セットの際に１回使用された後破棄される。
        /// </summary>
        public float[] ObjectWavePhase { get; set; }

        /// <summary>
        /// オブジェクトのコントロールモード。デフォルトはNormal
        /// </summary>
        public StageDropObjectControlMode ObjectControlMode { get; set; }

        /// <summary>
        /// オブジェクトの作成モード。デフォルトはTopOrBottom。
        /// </summary>
        public StageDropObjectCreateMode CreateMode { get; set; }

        /// <summary>
        /// オブジェクトのテクスチャNo。-1で全テクスチャからランダム。デフォルトは-1
        /// </summary>
        public int ObjectTextureIndex { get; set; }

        /// <summary>
        /// 初期設定ファイル名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 初期従属ファイルのフルパス
        /// </summary>
        public string FileFullPath
        {
            get
            {
                return fileFullPath;
            }
            set
            {
                fileFullPath = value;
                // FileName follows the path, so "stage\drop.txt" gives "drop.txt", and a null path
                // gives a null FileName.
                FileName = Path.GetFileName(fileFullPath);
            }
        }

        /// <summary>
        /// Per-axis speed bounds. The defaults run X and Z from -0.1 to 0.1 and Y from -1 to -0.4,
        /// so Y is negative across its whole default range.
        /// </summary>
        public CtVector3D MinSpeedRange { get; set; }
        public CtVector3D MaxSpeedRange { get; set; }

        string fileFullPath = "";

        /// <summary>
        /// デフォルトのコンストラクタです。各値はデフォルト値で初期化されます。
        /// </summary>
        public StageDropObject()
        {
            // ObjectCount is the length InitParams gives each per-object array, so it must be set
            // before that call.
            ObjectCount = 2048;
            ObjectSize = 0.4f;
            ObjectSizeMinRange = 0f;
            ObjectSizeMaxRange = 0f;

            ObjectCreateHeight = 150;
            ObjectDeleteHeight = -10;
            ObjectGroundHeight = 0;

            ObjectFieldScale = 100;
            ObjectDeleteLeft = -150;
            ObjectDeleteRight = 150;
            ObjectDeleteNear = -150;
            ObjectDeleteFar = 150;

            // Both per-object features start off, so InitParams leaves their arrays null unless a
            // flag is set first.
            IsEnableObjectAngle = false;
            ObjectRotateMinSpeed = -0.06981317f;
            ObjectRotateMaxSpeed = 0.06981317f;

            IsEnableAmplitude = false;
            ObjectMinAmplitude = 0.1f;
            ObjectMaxAmplitude = 5f;
            ObjectMinWaveSpeed = 0.01f;
            ObjectMaxWaveSpeed = 0.1f;

            ObjectControlMode = StageDropObjectControlMode.Normal;
            CreateMode = StageDropObjectCreateMode.TopOrBottom;
            FileName = "";
            ObjectTextureIndex = -1;

            MinSpeedRange = new CtVector3D(-0.1f, -1f, -0.1f);
            MaxSpeedRange = new CtVector3D(0.1f, -0.4f, 0.1f);
        }

        /// <summary>
        /// まず最初に呼ぶ。配列やリストの初期化（リストは0クリアだけど。）。
        /// </summary>
        public void InitParams()
        {
            // One Random serves both loops, so the angle and wave values come from a single
            // sequence.
            Random random = new Random();
            // Angle init
            if (IsEnableObjectAngle)
            {
                // The arrays are rebuilt on every call. ObjectCount 0 gives empty arrays, and a
                // negative count makes the allocation throw OverflowException.
                ObjectAngles = new float[ObjectCount];
                ObjectRoteteSpeeds = new float[ObjectCount];
                for (int i = 0; i < ObjectCount; i++)
                {
                    // The start angle is uniform in [0, 2π) radians.
                    ObjectAngles[i] = (float)(random.NextDouble() * Math.PI * 2);
                    // Rotation speed is uniform between ObjectRotateMinSpeed and
                    // ObjectRotateMaxSpeed. The defaults are symmetric around 0, so objects turn
                    // either way.
                    ObjectRoteteSpeeds[i] = (float)doubleRange(random, ObjectRotateMinSpeed, ObjectRotateMaxSpeed);
                }
            }
            else
            {
                // When rotation is off the arrays are null, so readers must check
                // IsEnableObjectAngle or null before indexing.
                ObjectAngles = null;
                ObjectRoteteSpeeds = null;
            }

            if (IsEnableAmplitude)
            {
                ObjectAmplitude = new float[ObjectCount];
                ObjectWaveSpeed = new float[ObjectCount];
                ObjectWavePhase = new float[ObjectCount];
                for (int i = 0; i < ObjectCount; i++)
                {
                    // Amplitude is divided by 100, so the default bounds 0.1 and 5 give values
                    // from 0.001 to 0.05.
                    ObjectAmplitude[i] = (float)doubleRange(random, ObjectMinAmplitude, ObjectMaxAmplitude) / 100f;
                    // Wave speed is not scaled, so the defaults give values from 0.01 up to 0.1.
                    ObjectWaveSpeed[i] = (float)doubleRange(random, ObjectMinWaveSpeed, ObjectMaxWaveSpeed);
                    // The phase is uniform in [0, 2π), so objects do not sway in step.
                    ObjectWavePhase[i] = (float)(random.NextDouble() * Math.PI * 2);
                }
            }
            else
            {
                // As with rotation, the wave arrays are null when IsEnableAmplitude is false.
                ObjectAmplitude = null;
                ObjectWaveSpeed = null;
                ObjectWavePhase = null;
            }
        }

        /// <summary>
        /// 他との一貫性を保つために、return (rand.NextDouble() * (max - min) + min);としない。
        /// </summary>
        double doubleRange(Random rand, double min, double max)
        {
            // Scales NextDouble, which lies in [0, 1), into [min, max): with min 0.01 and max 0.1,
            // a draw of 0.5 gives 0.055. If max is below min the result lies between them in
            // reverse, and equal bounds always give min.
            double range = max - min;
            return (rand.NextDouble() * range + min);
        }
    }
}
