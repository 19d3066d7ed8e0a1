/*
 * Drives one wheel spin as a state machine stepped in FixedUpdate. Play starts it from Idle,
 * spends one energy through an AddEnergy event and starts the loop sound; the wheel then speeds up
 * and holds full speed until HttpRequest has stored the reward. Each physics step first sets speed
 * and the mask shader's _Percent, then turns the wheel by speed degrees, then advances the step.
 * When the curve slowdown ends, CalculateRotateData picks the target angle and a deceleration that
 * lands there. A rollback or fix tween and a 20-step wait lead to Finish, which resets and sends
 * RotateFinished upward.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class WheelRotate : MonoBehaviour {
	//高于该速度时，UV移动速度恒定
	const float maxSpeed = 30;
	//最小速度
	const float minSpeed = 0f;
	//减速过渡阶段 最终速度
	float transitionSpeed { get { return isSlow ? transitionSpeedSlow : transitionSpeedQuick; } }
	const float transitionSpeedSlow = 6;
	const float transitionSpeedQuick = 12;
	
	//background UV移动速度
	const float maskSpeed = 1f;
	
	/// <summary>
	/// Used both as the shader percent floor and against a difference in whole milliseconds, which
	/// exceeds it after any elapsed millisecond. Random.value above it makes isSlow true about 80%
	/// of the time.
	/// </summary>
	const float minNormalTime = 0.2f;
	
	private RotateData _rotateData;
	private float initialAngle;
	private bool isSlow;
	private bool isHttpBack;
	private int audioId;
	
	float rollBackPerAngleTime = 1.7f;//回弹所用时间
	float perAngle = 360f/10f;//每个含角度

	private Material _maskMaterial;
	private Material maskMaterial{
		get{
			if(_maskMaterial == null){
				_maskMaterial = Utils.GetSharedMaterial(transform.FindChild("Rotate").GetComponent<MeshRenderer>());
			}
			return _maskMaterial;
		}
	}

	private enum RotateStep : byte {
		Idle = 0,
		SpeedUp = 10,							//加速
		NorMalSpeed = 20,					//达到最高速度
		SlowDownWithCurve = 30,		//开始减速,曲线减速
		SlowDown = 40,						//开始减速
		RollBack = 50,						//回滚
		RollBackWaiting = 60,
		LastFix = 70,							//最终调正
		FixWaiting = 80,
		FinishWaiting = 90,				//停止了等待回应
		Finish = 100,							//转盘转完
	}
	
	private struct RotateData {
		public float speed;								//当前速度
		public long startTime;						//转动开始计时
		public float finalAngle;					//最终停下来的角度
		public RotateStep step;						//当前转盘转动阶段
		public int curveConsumeFrame;			//开始减速曲线消耗的帧数，发现动画完成时关掉
		public float perSlowdownAngle;		//每帧需要减少的角度		((r+t)/2+(r-t)/2*cos(x/120π))/(speed/2)+1
		public float slowAngle;						//开始慢下来后的油多少角度(结束还需要旋转的角度)
		public bool isRoolback;						//是否是回滚，回滚需要另外的判断
		public bool isEmergency;					//紧急回应
		public float rollbackAngle;				//回滚角度
		public float rollbackTime;				//回滚用时
		public int waitFrame;							//等待帧时间
		
		public void Reset(){
			speed = 0;
			startTime = 0;
			step = RotateStep.Idle;
			finalAngle = 0;
			curveConsumeFrame = 0;
			perSlowdownAngle = 0f;
			isRoolback = false;
			isEmergency = false;
			rollbackAngle = 0;
			rollbackTime = 0;
			// FinishWaiting counts this down, so Finish comes 20 physics steps after the wheel
			// stops.
			waitFrame = 20;
		}
	}
	
	/// <summary>
	/// True only from the step that reaches Finish until the next FixedUpdate, which resets the
	/// data to Idle.
	/// </summary>
	public bool isFinish{
		get{
			return _rotateData.step == RotateStep.Finish;
		}
	}

	void Awake () {
		initialAngle = transform.localEulerAngles.z;
	}
	
	public void Play(){
		if (_rotateData.step != RotateStep.Idle) {
			return;
		}
		
		_rotateData.Reset();
		isHttpBack = false;
		_rotateData.step = RotateStep.SpeedUp;
		_rotateData.startTime = GetMilliTimeStamp();
		
		EventCenter.Invoke("AddEnergy", Utils.Hash(
				"energy", Global.wheelData.energy-1
		));

		//播放转动音效
		AudioPlayer.Play(new AudioParms("WheelEnergyUse.mp3"));
		audioId = AudioPlayer.Play(new AudioParms("WheelSpinLoop.mp3").Loop());
	}
	
	/*
	 * Http back,slow down
	 */
	private int rewardIndex = -1;
	
	/// <summary>
	/// A call while Idle reports RotateFinished at once. Random.Range(0,100) yields 0 to 99, so 51
	/// of 100 values enable rollback for a special reply.
	/// </summary>
	private void HttpRequest(Hashtable ht){
		if(_rotateData.step == RotateStep.Idle){
			SendMessageUpwards("RotateFinished");
			return;
		}
		
		rewardIndex = -1;
		if (ht.ContainsKey ("rewardIndex")) {
			rewardIndex = (int)ht["rewardIndex"];
		}
		
		if(ht.ContainsKey("special")){
			int temp = Random.Range(0, 100);
			//50%概率
			if(temp <= 50){
				_rotateData.isRoolback = true;
			}
		}
		
		isHttpBack = true;
		isSlow = Random.value > minNormalTime;
	}
	
	void FixedUpdate () {
		if(_rotateData.step != RotateStep.Idle){
			float currentPercent = 0;
			
			switch (_rotateData.step) {
				case RotateStep.SpeedUp:
					_rotateData.speed++;
					if(_rotateData.speed >= 1){
						// Maps speed onto 0.2..1; e.g. speed 15 gives 15/30 * 0.8 + 0.2 = 0.6.
						currentPercent = Mathf.Min(1,(_rotateData.speed)/maxSpeed*(1 - minNormalTime) + minNormalTime);
						maskMaterial.SetFloat("_Percent", currentPercent);
					}
					break;
				case RotateStep.NorMalSpeed:
					break;
				case RotateStep.SlowDownWithCurve:
					//rotate
					float s = (maxSpeed+transitionSpeed)/2f;
					float t = (maxSpeed - transitionSpeed)/2f;	
					// A cosine ease over 120 steps of a 140-step half period. With transitionSpeed
					// 12 it starts near 30 and ends at 21 + 9 * cos(120/140 * PI), about 12.9.
					_rotateData.speed = s + t*Mathf.Cos((++_rotateData.curveConsumeFrame)/(120f+20f)*Mathf.PI);
					
					currentPercent = Mathf.Min(1,(_rotateData.speed)/maxSpeed+0.3f);
					maskMaterial.SetFloat("_Percent", currentPercent);
					break;
				case RotateStep.SlowDown:
					//rotate
					_rotateData.speed = Mathf.Max(0, _rotateData.speed - _rotateData.perSlowdownAngle);

					if(_rotateData.speed >= 1){
						currentPercent = Mathf.Min(1,_rotateData.speed/maxSpeed+0.1f);
					}else{
						currentPercent = 0f;
					}
					maskMaterial.SetFloat("_Percent", currentPercent);
					break;
				case RotateStep.RollBack:
					// Leaves RollBack before tweening so the tween is created once; it turns the
					// wheel the short way to finalAngle.
					_rotateData.step = RotateStep.RollBackWaiting;
					Vector3 target = transform.localEulerAngles;
					target.z += Mathf.DeltaAngle(target.z, _rotateData.finalAngle);
					HOTween.To(transform, _rotateData.rollbackTime,
					     new TweenParms().Prop("localEulerAngles", target).Ease(EaseType.EaseInOutSine)
					     .OnComplete(delegate(TweenEvent p_callbackData){
							_rotateData.step = RotateStep.FinishWaiting;
						}));
					break;
				case RotateStep.RollBackWaiting:
					break;
				case RotateStep.LastFix:
					Vector3 lastFixTarget = transform.localEulerAngles;
					lastFixTarget.z += Mathf.DeltaAngle(lastFixTarget.z, _rotateData.finalAngle);
					// Tween time scales with the remaining angle; e.g. 10 items and 5 degrees off
					// give 1.7 / 1.6 / 10 * 5, about 0.53 s.
					HOTween.To(transform, rollBackPerAngleTime/1.6f/Global.wheelData.items.Length*GetAbsAngleBetweenTwo(transform.localEulerAngles.z, _rotateData.finalAngle),
					     new TweenParms().Prop("localEulerAngles", lastFixTarget).Ease(EaseType.EaseOutQuart)
					     .OnComplete(delegate(TweenEvent p_callbackData){
							_rotateData.step = RotateStep.FinishWaiting;
						}));
					break;
				case RotateStep.FixWaiting:
					break;
				case RotateStep.FinishWaiting:
					break;
				case RotateStep.Finish://rotate finished
					if(GetAbsAngleBetweenTwo(transform.localEulerAngles.z, _rotateData.finalAngle) >= 1){
						Debug.Log("Need Fix again："+transform.localEulerAngles.z+",final angle:"+_rotateData.finalAngle);
					}
					maskMaterial.SetFloat("_Percent", 0f);
					// Reset sets the step to Idle, so the second switch matches nothing and Play
					// is accepted again.
					_rotateData.Reset();
					SendMessageUpwards("RotateFinished");
					//cancel wheel spin audio
					AudioPlayer.Stop(audioId);
					break;
			}
			
			if(_rotateData.speed > 0){
				Vector3 angle = transform.localEulerAngles;
				// Lowering z is the direction in which CalculateRotateData measures the remaining
				// distance.
				angle.z -= _rotateData.speed;
				transform.localEulerAngles = angle;
			}			
			
			
			//state machine
			switch (_rotateData.step) {
				case RotateStep.SpeedUp:
					if(_rotateData.speed >= maxSpeed){
						_rotateData.step = RotateStep.NorMalSpeed;
					}
					break;
				case RotateStep.NorMalSpeed:
					if(isHttpBack && (GetMilliTimeStamp() - _rotateData.startTime) > minNormalTime){
						_rotateData.step = RotateStep.SlowDownWithCurve;
					}
					break;
				case RotateStep.SlowDownWithCurve:
					if(_rotateData.curveConsumeFrame >= 120){
						_rotateData.step = RotateStep.SlowDown;
						CalculateRotateData();
					}
					break;
				case RotateStep.SlowDown:
					// A rollback spin overshoots and is tweened back; otherwise a wheel 1 degree
					// or more off is corrected by a tween before the wait.
					if(_rotateData.speed <= 0){
						if(_rotateData.isRoolback){
							_rotateData.step = RotateStep.RollBack;
						}else if(GetAbsAngleBetweenTwo(transform.localEulerAngles.z, _rotateData.finalAngle) >= 1){
							_rotateData.step = RotateStep.LastFix;
						}else{
							_rotateData.step = RotateStep.FinishWaiting;
						}
					}
					break;
				case RotateStep.LastFix:
					// Moves on after one step so the fix tween is created once; its callback sets
					// FinishWaiting.
					_rotateData.step = RotateStep.FixWaiting;
					break;
				case RotateStep.FinishWaiting:
					if(--_rotateData.waitFrame == 0){
						_rotateData.step = RotateStep.Finish;
					}
					break;
				case RotateStep.Finish:
					_rotateData.step = RotateStep.Idle;
					break;
			}
		}
	}
	
	IEnumerator LastFix(float finalAngle){
		yield return null;
	}
	
	public float GetAngle(int index){
		// E.g. index 3 gives 360 - 108 = 252 and index 0 gives 0; a negative index returns the
		// angle read in Awake.
		return index < 0? initialAngle : ((360f - index*perAngle)%360);
	}
	
	void CalculateRotateData(){
		// The index is shifted down by one, so rewardIndex 0 and the unset -1 both stop at the
		// initial angle.
		_rotateData.finalAngle = GetAngle(rewardIndex -1);
		//求出此时和最终时刻的夹角　（逆时针）
		_rotateData.slowAngle = GetAngleBetweenTwo(transform.localEulerAngles.z, _rotateData.finalAngle);
		//回应的时候播放音效
		AudioPlayer.Stop(audioId);
		AudioParms ap = new AudioParms();
		// With a reward, a rollback or a target under 180 degrees away gets a full extra turn;
		// e.g. a 100 degree gap becomes 460 degrees of travel.
		if(rewardIndex >= 0){
			//回应
			if(_rotateData.isRoolback || _rotateData.slowAngle < 180){
				//此时保证正常情况只转半圈
				_rotateData.slowAngle += 360;
				ap.name = _rotateData.isRoolback ? "SpinEnd5b.mp3" : "SpinEnd2b.mp3";
			}else{
				//跨过180时逆时针正常转
				_rotateData.slowAngle = _rotateData.slowAngle;
				ap.name = "SpinEnd1a.mp3";
			}
		}else{
			ap.name = "SpinEnd1a.mp3";
		}
		audioId = AudioPlayer.Play(ap);
		//随机回滚模式
		if(_rotateData.isRoolback){
			// An integer Range excludes its upper bound, so temp is 1: the wheel overshoots by 36
			// degrees and tweens back over 1.7 s.
			int temp = Random.Range(1,2);
			_rotateData.rollbackTime = rollBackPerAngleTime * temp;
			_rotateData.rollbackAngle = perAngle * temp;
			_rotateData.slowAngle += _rotateData.rollbackAngle;
		}
		// Decelerating from v by v/d per step for d steps covers v(d-1)/2 degrees, which equals
		// slowAngle. E.g. speed 12 and 300 degrees give d = 51 and a step of about 0.235; speed
		// hits 0 after exactly 300 degrees.
		float d = _rotateData.slowAngle/(_rotateData.speed/2) + 1;
		_rotateData.perSlowdownAngle = _rotateData.speed/d;
	}
	
	public static long GetMilliTimeStamp(){
		return System.Convert.ToInt64((System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds);
	}

	//角度小的在前
	public static float GetAngleBetweenTwo(float start, float end){
		// Gives how far z must drop from start to reach end, in 0..360 for inputs in that range;
		// e.g. start 10, end 250 gives 120.
		if(start < end){
			start += 360;
		}
		return start - end;
	}

	public static float GetAbsAngleBetweenTwo(float start, float end) {
		float min = Mathf.Min (start, end);
		float max = Mathf.Max (start, end);

		float angle = max - min;
		angle = Mathf.Abs(angle);
		// Takes the shorter way round; e.g. 350 and 10 first give 340, then min(|190 - 350|, |370
		// - 350|) = 20.
		if(angle > 180f){
			float changeMin = min + 180f;
			float a = Mathf.Abs(changeMin - max);
			float changeMax = min + 360f;
			float b = Mathf.Abs(changeMax - max);
			angle = Mathf.Min(a, b);
		}
		return angle;
	}

}
