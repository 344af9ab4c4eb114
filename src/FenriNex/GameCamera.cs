/*
 * A singleton camera that follows the player horizontally during play. It scrolls parallax
 * background layers and plays zoom and shake effects through DOTween. Awake publishes the
 * instance. Start caches the Camera and its starting orthographic size, which every zoom and shake
 * returns to. In the Gaming state each Update eases toward the player's x and then calls CheckBg.
 * CheckBg shifts the layers and leapfrogs the two tiles of each layer so they cover the camera.
 * Each effect kills the running tweens before starting its own.
 */
using UnityEngine;
using DG;
using DG.Tweening;

namespace FenriNex{
	public class GameCamera : MonoBehaviour
	{

		/// <summary>
		/// Set in Awake, so Instance is null before any GameCamera wakes.
		/// </summary>
		private static GameCamera instance;

		internal Camera selfCamera;
		[SerializeField] private Transform bgFar;
		[SerializeField] private Transform bgMid;
		[SerializeField] private Transform bgNear;
		[SerializeField] private Transform bgFloor;
		/// <summary>
		/// Only indices 0 and 1 of each tile array are used.
		/// </summary>
		[SerializeField] internal Transform[] bgFar_transformArr;
		[SerializeField] internal  Transform[] bgMid_transformArr;
		[SerializeField] internal Transform[] bgNear_transformArr;
		[SerializeField] internal Transform[] bgFloor_transformArr;

		int bgNO_now = 0;
		/// <summary>
		/// Captured in Start, so it is the baseline for all zoom and shake restores.
		/// </summary>
		float initOrthSize;

		public static GameCamera Instance {
			get {
				return instance;
			}
		}

		void Awake()
		{
			instance = this;
		}

		public float followPosX{ get; set;}

		void Start()
		{
			selfCamera = GetComponent<Camera> ();
			initOrthSize = selfCamera.orthographicSize;
		}

		// Update is called once per frame
		void Update ()
		{
			if (GameController.Instance.stateNow != GameController.GameState.Gaming) {
				return;
			}
		
			Vector3 toPos = new Vector3 (Player.Instance.transform.position.x, transform.position.y, transform.position.z);
			// The factor deltaTime*5 covers about 8% of the remaining gap per frame at 60 fps.
			transform.position = Vector3.Lerp (transform.position, toPos, Time.deltaTime * 5);

			CheckBg ();
		}

		void CheckBg()
		{
			followPosX = transform.position.x;
			// Camera x 10 puts the near layer at -8.5, the mid layer at -7 and the far layer at
			// -5. bgFloor itself is not moved.
			bgNear.position = new Vector3 (followPosX * -0.85f, bgNear.position.y, bgNear.position.z);
			bgMid.position = new Vector3 (followPosX * -0.7f, bgMid.position.y, bgMid.position.z);
			bgFar.position = new Vector3 (followPosX * -0.5f, bgFar.position.y, bgFar.position.z);

			// Tiling works in each layer's own space, so the camera position is converted into it
			// first.
			float localPosX = bgFloor.InverseTransformPoint (transform.position).x;
			CheckBg2 (localPosX, bgFloor_transformArr);

			localPosX = bgNear.InverseTransformPoint (transform.position).x;
			CheckBg2 (localPosX, bgNear_transformArr);

			localPosX = bgMid.InverseTransformPoint (transform.position).x;
			CheckBg2 (localPosX, bgMid_transformArr);

			localPosX = bgFar.InverseTransformPoint (transform.position).x;
			CheckBg2 (localPosX, bgFar_transformArr);
                            

        }

		void CheckBg2(float localPosX,Transform[] transArr)
		{
			// no_h counts half tile widths and no_j counts whole widths, rounded to the nearest.
			// With a width of 20 and x 25, no_h is 2 and no_j is 1, so tile 1 goes to 20 and tile
			// 0 to 40. At x 15, no_h is 1, so tile 1 stays at 20 and tile 0 moves to 0.
			int no_h = Mathf.FloorToInt (localPosX / (Globe.GameBg_Width / 2));
			int no_j = Mathf.FloorToInt ((localPosX + Globe.GameBg_Width / 2) / Globe.GameBg_Width);
			if (no_h % 2 == 0) {
				int right_no; 
				if ( no_h % 4 == 0) {
					right_no = 0;
				} else {
					right_no = 1;
				}
				int left_no = 1 - right_no;
				bgNO_now = right_no;

				transArr [right_no].localPosition = new Vector3 (Globe.GameBg_Width * no_j, transArr [left_no].localPosition.y, transArr [left_no].localPosition.z);
				transArr [left_no].localPosition = new Vector3 (transArr [right_no].localPosition.x + Globe.GameBg_Width,  transArr [left_no].localPosition.y, transArr [left_no].localPosition.z);
			} else {
				int left_no; 
				// C# % keeps the sign of the dividend, so negative positions give -1. At x -5,
				// no_h is -1, which selects tile 0.
				if ( no_h % 4== 3 || no_h % 4== -1) {
					left_no = 0;
				} else {
					left_no = 1;
				} 
				int right_no = 1 - left_no;
				bgNO_now = left_no;

				transArr [left_no].localPosition = new Vector3 (Globe.GameBg_Width * no_j, transArr [right_no].localPosition.y, transArr [right_no].localPosition.z);
				transArr [right_no].localPosition = new Vector3 (transArr [left_no].localPosition.x - Globe.GameBg_Width,  transArr [right_no].localPosition.y, transArr [right_no].localPosition.z);
			}
		}

		public void ZoomIn(float zoomNum,float lastSecond,System.Action onCompleteAction = null)
		{
			// Earlier orthographic-size tweens on the camera are killed too, so a pending restore
			// does not overlap with this one.
			transform.DOKill ();
			selfCamera.DOKill ();
			// zoomNum 0.2 shrinks the size to 80% of the start over 0.3 s. If lastSecond is 0 or
			// less, the camera stays zoomed and onCompleteAction is never called.
			float toOrthSize = initOrthSize * (1 - zoomNum);
			selfCamera.DOOrthoSize (toOrthSize, 0.3f);
			if (lastSecond > 0) {
				selfCamera.DOOrthoSize (initOrthSize, 0.3f).SetDelay (lastSecond).OnComplete (()=>{
					if (onCompleteAction != null) {
						onCompleteAction ();
					}
				});
			}
		}

		public void ZoomRecory(System.Action onCompleteAction = null)
		{
			transform.DOKill ();
			// Tweens back to the start size over 0.3 s, then calls the callback.
			selfCamera.DOOrthoSize (initOrthSize, 0.3f).OnComplete (()=>{
				if (onCompleteAction != null) {
					onCompleteAction ();
				}
			});
		}

		public void ShakeStart(float shakeTime,float forceX = 0.3f,float forceY = 0.3f)
		{
            // When the "ShakeForbit" setting is on, both the shake and the phone vibration are
            // skipped.
            if(GameEntry.Setting.GetBool("ShakeForbit")){
				return;
			}
			GameEntry.PlatformCall.PhoneVibrate (0.5f);
			// Passing true completes running transform tweens, so the position snaps to their end
			// before the new shake starts.
			transform.DOKill(true);
			selfCamera.DOKill ();
			// A 10% zoom-in during the shake, undone over 0.05 s when it finishes.
			selfCamera.DOOrthoSize (initOrthSize*0.9f, 0.1f);
			transform.DOShakePosition (shakeTime, new Vector3 (forceX, forceY), 20).OnComplete(()=>{
				selfCamera.DOOrthoSize (initOrthSize, 0.05f);
			});
		}

		public void ShakeStart_Injured(bool isByRightPos, float shakeTime = 0.2f,int vibrato = 20)
		{
			if (GameEntry.Setting.GetBool("ShakeForbit")) {
				return;
			}
			GameEntry.PlatformCall.PhoneVibrate (0.2f);
			float rotateShakeForce = 2.5f;
			float forceZ = 5.0f;
			// A hit from the left flips the sign of both the initial tilt and the shake strength.
			if (!isByRightPos) {
				rotateShakeForce *= -1;
				forceZ *= -1;
			}
			transform.DOKill(true);
			selfCamera.DOKill ();
			selfCamera.DOOrthoSize (initOrthSize*0.9f, 0.1f);
			// The sequence tilts 0.1 s toward the hit side, then shakes the rotation. On
			// completion it restores the size and rotates back to zero.
			DOTween.Sequence () 
				.Append(transform.DORotate (new Vector3(0,0,rotateShakeForce), 0.1f))
				.Append(transform.DOShakeRotation (shakeTime, new Vector3 (0, 0, forceZ),vibrato,120f,true))
				.OnComplete(()=>{
					selfCamera.DOOrthoSize (initOrthSize, 0.05f);
					transform.DORotate (new Vector3(0,0,0), 0.05f);
				});
		}
	}
}
