/*
 * Turns mouse input and per-frame updates into moves of a shared camera controller, and serves as
 * the base for the camera works built on it. Subclasses supply CameraMotionUpdate, which moves the
 * controller for a dance model, and Clone, which rebinds a copy to another controller. MouseDown
 * picks translate or rotate mode, MouseMove applies zoom, rotation or translation from the change
 * since the last mouse point, and MouseUp clears the mode. Activate and deactivate also clear the
 * drag mode. After any mouse move that changes the camera, its height is kept at or above zero.
 */
using System;
using CTUtilCLR;
using Torsavia;
using Lanrovia.Common.Song;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.Model;

namespace Lanrovia.Common.CameraWork
{
    public abstract class AbstractCameraWork
    {
        /// <summary>
        /// Stored here, copied by each subclass Clone and written by CameraWorkContainer; the
        /// default is 350.
        /// </summary>
        public int CameraEyeSightDelay
        {
            get { return cameraEyeSightDelay; }
            set { cameraEyeSightDelay = value; }
        }

        public CameraWorkEyeSightMode CameraEyeSightMode
        {
            get { return cameraEyeSightMode; }
            set { cameraEyeSightMode = value; }
        }

        private CameraWorkEyeSightMode cameraEyeSightMode = CameraWorkEyeSightMode.NearCamera;
        private int cameraEyeSightDelay = 350;

        protected CtCameraController cameraCtrl;
        public CtCameraController CameraCtrl{get{return cameraCtrl;}}

        public AbstractCameraWork(CtCameraController camCtrl)
        {
            cameraCtrl = camCtrl;
        }

        /// <summary>
        /// The base class always reports 8 and ignores assignment, so setting it only has an effect
        /// in an override such as LinearCameraWork; CameraWorkMaker uses it to decide how many
        /// beats a camera work covers.
        /// </summary>
        public virtual int BeatCount
        {
            get { return 8; }
            set { }
        }

        public virtual bool IsLoopable
        {
            get { return true; }
        }

        /// <summary>
        /// Clearing both drag flags stops a drag that was in progress under the previous camera
        /// work from carrying into this one.
        /// </summary>
        public virtual void CameraWorkActivate(IDanceModel targetModel)
        {
            isRotate = false;
            isTranslate = false;
        }
        
        public virtual void CameraWorkDisctivate(IDanceModel targetModel)
        {
            isRotate = false;
            isTranslate = false;
        }
        public abstract void CameraMotionUpdate(IDanceModel targetModel, CameraMotionArgs arg);
        /// <summary>
        /// Runs one real update on the shared controller and then returns a clone of it, so the
        /// live controller is moved as well as the returned preview.
        /// </summary>
        public virtual CtCameraController GetPreviewCameraControler(IDanceModel targetModel, CameraMotionArgs arg)
        {
            CameraMotionUpdate(targetModel, arg);
            return cameraCtrl.Clone();
        }

        public bool IsResetPosition
        {
            get { return isResetPosition; }
            set { isResetPosition = value; }
        }
        public bool LerpWithMusicTime
        {
            get { return lerpWithMusicTime; }
            set { lerpWithMusicTime = value; }
        }

        private bool isResetPosition;
        private bool lerpWithMusicTime;

        private bool isRotate;
        private bool isTranslate;

        private System.Drawing.Point lastMousePos;
        /// <summary>
        /// The modifier test needs Shift alone, so Shift+Ctrl with the left button falls to
        /// rotation; the middle button or Shift+Left translates, and a plain left or right button
        /// rotates. The point is stored as the origin for the next MouseMove delta.
        /// </summary>
        public virtual bool MouseDown(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize)
        {

            if (e.Button == System.Windows.Forms.MouseButtons.Middle
                || (e.Button == System.Windows.Forms.MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift))
            {
                isTranslate = true;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right || e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                isRotate = true;
            }

            lastMousePos = e.Location;
            return true;

        }

        /// <summary>
        /// Holding left and right together, or left with Alt alone, zooms by the vertical movement:
        /// dragging 22 pixels down gives Zoom(-2). Otherwise the rotate or translate mode chosen in
        /// MouseDown is applied. Returns whether the camera changed.
        /// </summary>
        public virtual bool MouseMove(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize)
        {
            bool isUpdated = false;
            if ((e.Button & System.Windows.Forms.MouseButtons.Right) == System.Windows.Forms.MouseButtons.Right
                && (e.Button & System.Windows.Forms.MouseButtons.Left) == System.Windows.Forms.MouseButtons.Left)
            {
                float def = (float)e.Location.Y - (float)lastMousePos.Y;
                cameraCtrl.Zoom(-def / 11.0f);
                isUpdated = true;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Alt)
            {
                float def = (float)e.Location.Y - (float)lastMousePos.Y;
                cameraCtrl.Zoom(-def / 11.0f);
                isUpdated = true;
            }
            else
            {
                if (isRotate)
                {
                    cameraCtrl.Rotate(e.Location, lastMousePos, screenSize);
                    isUpdated = true;
                }
                if (isTranslate)
                {
                    cameraCtrl.Trancelate(e.Location, lastMousePos, screenSize);
                    isUpdated = true;
                }
            }
            if (isUpdated)
            {
                // The position is read, changed and written back through the property so that the
                // camera is never left below the plane Y = 0.
                if (cameraCtrl.CameraPosition.Y < 0)
                {
                    CtVector3D position = cameraCtrl.CameraPosition;
                    position.Y = 0;
                    cameraCtrl.CameraPosition = position;
                }
            }
            // Updated on every move, even when nothing changed, so each delta is measured from the
            // latest pointer position.
            lastMousePos = e.Location;
            return isUpdated;
        }

        public virtual bool MouseUp(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize)
        {
            isRotate = false;
            isTranslate = false;
            return true;
        }

        public virtual bool MouseWheel(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize)
        {
            // A standard wheel notch of 120 gives a zoom step of 1, and scrolling the other way
            // gives -1.
            cameraCtrl.Zoom(e.Delta / 120.0f);
            return true;
        }

        /// <summary>
        /// The copy drives camCtrl rather than this instance's controller.
        /// </summary>
        public abstract AbstractCameraWork Clone(CtCameraController camCtrl);
        //クラス名を名前に使うと難読化で面倒になるから、別で名前を使っている
        public abstract String CameraWorkTypeName { get; }
    }
}
