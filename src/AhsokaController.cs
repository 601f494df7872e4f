/*
 * Plays an animator state, then runs a two-stage DOTween on that animator's speed. After
 * bulletTimeDecelerationDelay it eases the speed down to bulletTimeMinSpeed, and when that tween
 * completes it eases back up to bulletTimeMaxSpeed. Both stages use the deceleration delay and
 * duration fields.
 */
using DG.Tweening;
using UnityEngine;

public class AhsokaController : MonoBehaviour
{
	public void PlayState(string state)
	{
		if (this.animator != null)
		{
			this.animator.Play(state);
		}
		DOTween.To(() => this.animator.speed, delegate(float x)
		{
			this.animator.speed = x;
		}, this.bulletTimeMinSpeed, this.bulletTimeDecelerationDuration).SetEase(Ease.InOutQuad).SetDelay(this.bulletTimeDecelerationDelay).OnComplete(delegate
		{
			this.StartAcceleration();
		});
	}

	private void StartAcceleration()
	{
		DOTween.To(() => this.animator.speed, delegate(float x)
		{
			this.animator.speed = x;
		}, this.bulletTimeMaxSpeed, this.bulletTimeDecelerationDuration).SetEase(Ease.InOutQuad).SetDelay(this.bulletTimeDecelerationDelay);
	}

	[SerializeField]
	private Animator animator;

	private bool speedModified;

	private Tween animationSpeedTween;

	/// <summary>
	/// Target animator speed for the slow stage; in Unity a speed of 1 is normal playback.
	/// </summary>
	public float bulletTimeMinSpeed;

	public float bulletTimeMaxSpeed;

	public float bulletTimeDecelerationDelay;

	public float bulletTimeDecelerationDuration;

	public float bulletTimeAccelerationDelay;

	public float BulletTimeAccelerationDuration;
}
