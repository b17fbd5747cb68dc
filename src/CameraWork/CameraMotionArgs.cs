namespace Lanrovia.Common.CameraWork
{
    /// <summary>
    /// 拍使用ツールにおいてアニメーションレーンを行動記述により追加する際などに使用
    /// 当モーションが使用される音楽のどの拍必であるかという情報を含む
    /// </summary>
    public class CameraMotionArgs
    {
        /// <summary>
        /// 当モーションが音楽中のどの拍必であるかを表す（単位 拍）
        /// </summary>
        public double BeatTime;

        /// <summary>
        /// モーションの位置調整を始めるタイミングを表す(単位はBeatTime)
        /// CcRiggingToolにおいてPostGuiから設定してBGでInitMotionの引数としてSetupLerp、UpdateLerpへ引き渡す
        /// </summary>
        public double LerpPostionWithMusicTime;
    }
}
