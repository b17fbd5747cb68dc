/*
 * Drives a model's facial morphs over time: automatic blinks, winks, eye open and close
 * transitions, and vowel-driven lip shapes. CmFacialController holds at most one current
 * CmFacialAnimation and advances it from Step. When nothing is running and the eyes are open, it
 * counts down a moisture timer that triggers a blink and a wink cooldown that gates IsWinkable.
 * Each animation class maps normalized time to morph weights through IDanceModel.SetMorphParam and
 * returns false once its duration has passed, freeing the slot. AutoLip works apart from that slot
 * and eases five vowel morphs toward targets.
 */
using System;
using System.Collections.Generic;

namespace Lanrovia.Common.Model
{
	/// <summary>
	/// モデルの顔面アニメーションを制御するクラス
	/// </summary>
	public class CmFacialController
    {
		private IDanceModel model;
		private CmFacialAnimation currentAnimation = null;
		private CmMabatashiAnimation mabatashi;
		private CmEndApplyMorphAnimation openEye;
		private CmStartApplyMorphAnimation closeEye;
		private CmWinkAnimation leftWink;
		private CmWinkAnimation rightWink;

		/// <summary>
		/// Changed only through SetEyeState, which also plays the matching open or close
		/// transition.
		/// </summary>
		private CmModelEyeState eyeState = CmModelEyeState.EyeOpened;

		private Random random = new Random();
		/// <summary>
		/// The value winkInterval is reset to by InitTime and after each wink that actually starts.
		/// </summary>
		private double standertWinkInterval = 20;
		public double StandardWinkInterval
		{
			get
			{
				return standertWinkInterval;
			}
			set
			{
				standertWinkInterval = value;
			}
		}

		public CmModelEyeState EyeState
		{
			get { return eyeState; }
			set { SetEyeState(value); }
		}

		private double winkInterval = 10;
		/// <summary>
		/// Countdown to the next automatic blink; Step subtracts elapsed time and starts a blink
		/// once it drops below zero.
		/// </summary>
		private double eyeMoisture = 1;
		public bool IsEnableMabatashi = true;

		public CmFacialController(IDanceModel m)
		{
			model = m;

			InitTime();

			mabatashi = new CmMabatashiAnimation();
			// Opening ramps the blink morph from full to zero over 0.11; closing drives the same
			// morph from zero to full over the class default of 0.08.
			openEye = new CmEndApplyMorphAnimation("まばたき");
			openEye.Duration = 0.11;
			closeEye = new CmStartApplyMorphAnimation("まばたき");

			leftWink = new CmWinkAnimation("ウィンク");
			rightWink = new CmWinkAnimation("ウィンク右");

		}
		public void InitTime()
		{
			currentAnimation = null;
			winkInterval = standertWinkInterval;
			eyeMoisture = 1;
		}

		public void Step(double timeStep)
		{
			if (currentAnimation != null)
			{
				// A false return means the animation has passed its duration; when it asks for a
				// refresh, the next blink is set 0.15 + [0,1) × 10.5 away, that is from 0.15 up to
				// just under 10.65.
				if (currentAnimation.ApplyAnimation(timeStep, model) == false)
				{
					if (currentAnimation.IsEyeMoistureRefresh)
					{
						eyeMoisture = 0.15 + random.NextDouble() * 10.5;
					}
					currentAnimation = null;
				}
			}
			else
			{
				// Timers run only while nothing is playing and the eyes are open, so a closed-eye
				// state pauses both blinking and the wink cooldown.
				if (eyeState == CmModelEyeState.EyeOpened)
				{
					eyeMoisture -= timeStep;
					if (eyeMoisture < 0)
					{
						// If blinking is disabled or the start is refused, eyeMoisture stays
						// negative and a start is attempted again on every Step.
						StartMabatashi();
					}
					winkInterval -= timeStep;
					if (winkInterval < 0)
					{
						winkInterval = 0;
					}
				}
			}
		}

		public bool IsPlayingAnimation
		{
			get
			{
				return currentAnimation != null;
			}
		}

		public bool StartAnimation(CmFacialAnimation faceAnim)
		{
			// Eye-open-only animations are refused while the eyes are not open, and any animation
			// is refused while another is playing; nothing is queued.
			if (faceAnim.IsOpenedEyeOnly == true && eyeState != CmModelEyeState.EyeOpened)
			{
				return false;
			}
			if (currentAnimation == null)
			{
				currentAnimation = faceAnim;
				// Clear zeroes this animation's morphs and rewinds its time, so a reused instance
				// starts from the beginning.
				currentAnimation.Clear(model);
				return true;
			}
			return false;
		}

		public void SetEyeState(CmModelEyeState es)
		{
			if (eyeState != es)
			{
				// The running animation is cut off and its morphs zeroed so the transition can
				// take the slot at once.
				if (currentAnimation != null)
				{
					currentAnimation.Clear(model);
					currentAnimation = null;
				}
				// StartAnimation runs before eyeState changes: when closing, the state still reads
				// open, so the eye-open-only close animation is allowed; when opening, the open
				// animation opts out of that check.
				if (es == CmModelEyeState.EyeOpened)
				{
					StartAnimation(openEye);
				}
				else
				{
					StartAnimation(closeEye);
				}
				eyeState = es;
			}
		}

		public void StartMabatashi()
		{
			if (IsEnableMabatashi)
			{
				StartAnimation(mabatashi);
			}
		}

		public bool IsWinkable
		{
			get
			{
				return (winkInterval <= 0);
			}
		}
		public void StartLeftWink()
		{
			// The cooldown restarts only if the wink actually began.
			if (StartAnimation(leftWink))
			{
				ResetWinkInterval();
			}
		}
		public void StartRightWink()
		{
			if (StartAnimation(rightWink))
			{
				ResetWinkInterval();
			}
		}
		public void ResetWinkInterval()
		{
			winkInterval = standertWinkInterval;
		}
		#region オートリップ処理
		/// <summary>
		/// Index order is あ, い, う, え, お, matching the SetMorphParam calls below.
		/// </summary>
		float[] lipTargetValue = new float[5];
		float[] lipCurrentValue = new float[5];

		public float AutoLipSmoothWeight = 2.5f;

		public void AutoLip(CmLip lip, IDanceModel danceModel)
		{
			Array.Clear(lipTargetValue, 0, lipTargetValue.Length);
			// A null lip leaves every target at zero, so the mouth eases shut over the following
			// calls.
			if (lip != null)
			{
				switch (lip.Vowel)
				{
					case CmVowel.A:
						lipTargetValue[0] = 0.9f;
						break;
					case CmVowel.I:
						lipTargetValue[1] = 0.8f;
						break;
					case CmVowel.U:
						lipTargetValue[2] = 1.0f;
						break;
					case CmVowel.E:
						// Models without an え morph approximate it by mixing い at 0.4 and お at
						// 0.5.
						if (danceModel.IsHasMorph("え"))
						{
							lipTargetValue[3] = 1.0f;
						}
						else
						{
							lipTargetValue[1] = 0.4f;
							lipTargetValue[4] = 0.5f;
						}
						break;
					case CmVowel.O:
						lipTargetValue[4] = 0.9f;
						break;
				}
			}

			for (int i = 0; i < lipCurrentValue.Length; i++)
			{
				// Each call closes 1/AutoLipSmoothWeight of the gap; with 2.5, moving from 0
				// toward 0.9 gives 0.36, then 0.576, then about 0.706.
				lipCurrentValue[i] += (lipTargetValue[i] - lipCurrentValue[i]) / AutoLipSmoothWeight;
			}
			danceModel.SetMorphParam("あ", lipCurrentValue[0]);
			danceModel.SetMorphParam("い", lipCurrentValue[1]);
			danceModel.SetMorphParam("う", lipCurrentValue[2]);
			danceModel.SetMorphParam("え", lipCurrentValue[3]);
			danceModel.SetMorphParam("お", lipCurrentValue[4]);

			danceModel.UpdateMorph();
		}

		#endregion オートリップ処理
	}

	#region アニメーション定義クラス
	/// <summary>
	/// Base animation: each parameter's morph rises linearly to its PeekLevel at the midpoint and
	/// falls back, over a total of Duration.
	/// </summary>
	public class CmFacialAnimation
	{
		private bool isEnable = true;
		public bool IsEnable
		{
			get { return isEnable; }
			set { isEnable = value; }
		}

		private string name = "";
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		protected double currentTime = 0;
		protected double duration = 1;
		public double Duration
		{
			get { return duration; }
			set { duration = value; }
		}
		protected List<CmFacialAnimationParam> animParams = new List<CmFacialAnimationParam>();
		public CmFacialAnimation()
		{
		}
		public void AddParam(CmFacialAnimationParam param)
		{
			animParams.Add(param);
		}
		public virtual void Clear(IDanceModel model)
		{
			currentTime = 0;
			foreach (CmFacialAnimationParam param in animParams)
			{
				model.SetMorphParam(param.MorphName, 0.0f);
			}
		}

		public virtual bool ApplyAnimation(double timeStep, IDanceModel model)
		{
			currentTime += timeStep;

			// Normalized progress is clamped to 0..1; for a 0.12 blink at currentTime 0.03, time
			// is 0.25 and the weight is half of peak.
			float time = (float)(currentTime / duration);
			if (time > 1) { time = 1; }
			if (time < 0) { time = 0; }

			foreach (CmFacialAnimationParam param in animParams)
			{
				if (time < 0.5f)
				{
					model.SetMorphParam(param.MorphName, param.PeekLevel * time * 2);
				}
				else
					if (time < 0.98f)
					{
						model.SetMorphParam(param.MorphName, param.PeekLevel * (1.0f - (time - 0.5f) * 2));
					}
					else
					{
						// From 0.98 onward the weight is forced to zero, so the morph ends fully
						// released where the falling ramp would still read about 0.04.
						model.SetMorphParam(param.MorphName, 0.0f);
					}
			}

			// The last frame is still applied before completion is reported; currentTime is reset
			// so the same instance can be started again.
			if (currentTime > duration)
			{
				currentTime = 0;
				return false;
			}
			return true;
		}

		/// <summary>
		/// True means finishing this animation reschedules the next automatic blink; none of the
		/// subclasses here override it.
		/// </summary>
		public virtual bool IsEyeMoistureRefresh
		{
			get { return true; }
		}

		public virtual bool IsOpenedEyeOnly
		{
			get { return true; }
		}

	}

	public class CmMabatashiAnimation : CmFacialAnimation
	{
		public CmMabatashiAnimation()
		{
			duration = 0.12;
			AddParam(new CmFacialAnimationParam("まばたき", 1.0f));
		}
	}

	/// <summary>
	/// Ramps the named morph linearly from PeekLevel down to zero; the controller uses it to reopen
	/// the eyes.
	/// </summary>
	public class CmEndApplyMorphAnimation : CmFacialAnimation
	{
		public CmEndApplyMorphAnimation(String name)
		{
			duration = 0.08;
			AddParam(new CmFacialAnimationParam(name, 1.0f));
		}

		public override bool ApplyAnimation(double timeStep, IDanceModel model)
		{
			currentTime += timeStep;

			float time = (float)(currentTime / duration);
			if (time > 1) { time = 1; }
			if (time < 0) { time = 0; }

			foreach (CmFacialAnimationParam param in animParams)
			{
				model.SetMorphParam(param.MorphName, param.PeekLevel * (1.0f - time));
			}

			if (currentTime > duration)
			{
				currentTime = 0;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returning false lets this animation start while the eyes are closed.
		/// </summary>
		public override bool IsOpenedEyeOnly
		{
			get
			{
				return false;
			}
		}
	}
	/// <summary>
	/// Ramps the named morph linearly from zero up to PeekLevel and, unlike the others, leaves it
	/// at peak when done; it keeps the base eye-open-only rule.
	/// </summary>
	public class CmStartApplyMorphAnimation : CmFacialAnimation
	{
		public CmStartApplyMorphAnimation(String name)
		{
			duration = 0.08;
			AddParam(new CmFacialAnimationParam(name, 1.0f));
		}
		public override bool ApplyAnimation(double timeStep, IDanceModel model)
		{
			currentTime += timeStep;

			float time = (float)(currentTime / duration);
			if (time > 1) { time = 1; }
			if (time < 0) { time = 0; }
			foreach (CmFacialAnimationParam param in animParams)
			{
				model.SetMorphParam(param.MorphName, param.PeekLevel * time);
			}

			if (currentTime > duration)
			{
				currentTime = 0;
				return false;
			}
			return true;
		}
	}

	public class CmWinkAnimation : CmFacialAnimation
	{
		/// <summary>
		/// Fractions of Duration: with the defaults the wink rises over the first 25%, holds full
		/// until 67%, then falls; at time 0.8 the weight is 1 − (0.8 − 0.67)/0.33 ≈ 0.61.
		/// </summary>
		public float startRate = 0.25f;
		public float StartRate
		{
			get
			{
				return startRate;
			}
			set
			{
				startRate = value;
			}
		}

		public float endRate = 0.33f;
		public float EndRate
		{
			get
			{
				return endRate;
			}
			set
			{
				endRate = value;
			}
		}
		public CmWinkAnimation(string winkName)
		{
			duration = 0.24;
			AddParam(new CmFacialAnimationParam(winkName, 1.0f));
		}
		/// <summary>
		/// Creates a wink with no morph parameters; until AddParam is called, applying it changes
		/// no morph.
		/// </summary>
		public CmWinkAnimation()
		{
			duration = 0.24;
		}
		public override bool ApplyAnimation(double timeStep, IDanceModel model)
		{
			currentTime += timeStep;

			float time = (float)(currentTime / duration);
			if (time > 1) { time = 1; }
			if (time < 0) { time = 0; }

			foreach (CmFacialAnimationParam param in animParams)
			{
				if (time < startRate)
				{
					//開始
					model.SetMorphParam(param.MorphName, param.PeekLevel * time * (1.0f / startRate));
				}
				else if (time < 1.0f - endRate)
				{
					//継続
					model.SetMorphParam(param.MorphName, param.PeekLevel * 1.0f);
				}
				else if (time < 0.98f)
				{
					//終了
					model.SetMorphParam(param.MorphName, param.PeekLevel * (1.0f - (time - (1.0f - endRate)) * (1.0f / endRate)));
				}
				else
				{
					//完了
					model.SetMorphParam(param.MorphName, 0.0f);
				}
			}

			if (currentTime > duration)
			{
				currentTime = 0;
				return false;
			}
			return true;
		}
	}

	public class CmFacialAnimationParam
	{
		public string MorphName = "";
		/// <summary>
		/// The maximum weight each animation curve is scaled by.
		/// </summary>
		public float PeekLevel = 1.0f;
		public CmFacialAnimationParam()
		{
		}
		public CmFacialAnimationParam(string name, float peekLevel)
		{
			MorphName = name;
			PeekLevel = peekLevel;
		}
		public override string ToString()
		{
			return MorphName + " " + PeekLevel.ToString("0.000");
		}
	}

	#endregion アニメーション定義クラス
}
