/*
 * Builds a timeline of camera works by walking the beat list and starting a new camera work at
 * each beat whose BeatIndex is 1. Each choice is a random library entry, redrawn while it equals
 * the previous pick and the library has more than one entry, and it is cloned onto the given
 * controller. The loop then skips ahead by the work's BeatCount, doubling it at random for works
 * shorter than 8 beats. After the walk, each container's start beat time is computed from its
 * start time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanrovia.Common.Song;
using CTUtilCLR;

namespace Lanrovia.Common.CameraWork
{
    public class CameraWorkMaker
    {
        public List<CameraWorkContainer> MakeCameraWork(List<BeatInfo> beats,List<AbstractCameraWork> libraryCameraWorks,CtCameraController camCtrl)
        {
            List<CameraWorkContainer> ret = new List<CameraWorkContainer>();

            int cameraCount = 0;

            AbstractCameraWork lastselectedCamera = null;
            for (int i = 0; i < beats.Count; )
            {
                BeatInfo btInfo = beats[i];
                bool isSelected = false;
                if (btInfo.BeatIndex == 1)
                {
                    AbstractCameraWork camera = GetCameraWorkFromLibraryAtRandom(libraryCameraWorks);
                    // The comparison is by reference, and the count check keeps a one-entry
                    // library from redrawing forever.
                    while (lastselectedCamera == camera && libraryCameraWorks.Count > 1)
                    {
                        camera = GetCameraWorkFromLibraryAtRandom(libraryCameraWorks);
                    }
                    lastselectedCamera = camera;
                    
                    CameraWorkContainer cmCw = new CameraWorkContainer(btInfo.Time, "CameraWork" + cameraCount, camera.Clone(camCtrl));
                    cameraCount+=1;
                    ret.Add(cmCw);

                    if(cmCw.CameraWork.BeatCount >= 8)
                    {
                        //8拍以上ならそのまま進める。8拍未満なら1倍か2倍かをランダムに決定
                        i += cmCw.CameraWork.BeatCount;
                    }
                    else
                    {
                        // For a BeatCount of 4, the loop advances 4 or 8 beats with equal chance.
                        i += cmCw.CameraWork.BeatCount * (rand.Next(2) + 1);
                    }

                    isSelected = true;
                }
                if (!isSelected)
                {
                    // Beats that do not start a bar advance one at a time until the next BeatIndex
                    // 1.
                    i += 1;
                }
            }

            foreach (CameraWorkContainer cmCw in ret)
            {
                cmCw.StartBeatTime = TimeManager.ComputeBeatTime(cmCw.StartTime, beats);
            }
            return ret;
        }

        /// <summary>
        /// One shared generator serves all instances and both methods.
        /// </summary>
        private static Random rand = new Random();

        public AbstractCameraWork GetCameraWorkFromLibraryAtRandom(List<AbstractCameraWork> libraryCameraWorks)
        {
            if (libraryCameraWorks.Count == 0) { return null; }
            // Next(Count) returns 0 to Count-1, so every entry can be picked.
            int ind = rand.Next(libraryCameraWorks.Count);
            return libraryCameraWorks[ind];
        }

    }
}
