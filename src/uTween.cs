/*
 * AddTween attaches the tween to a carrier and stamps the start time. Update then drives the
 * callback until the time is up, and afterwards removes the tween or its whole carrier.
 */
using UnityEngine;
using System;

// Calls onValue each frame with the eased share of the duration that has passed, ending with 1.
public class uTween : MonoBehaviour {

	public enum EasingCurvesType { EaseInOutCubic }

	float startTime;
	float duration;
	bool destroyCarrier;
	Action<float> onValue;
	EasingCurvesType curve;

	public static uTween AddTween(GameObject carrier, bool destroyCarrier, float duration, Action<float> onValue, EasingCurvesType curve)
	{
		uTween tween = carrier.AddComponent<uTween>();
		tween.startTime = Time.time;
		tween.duration = duration;
		tween.destroyCarrier = destroyCarrier;
		tween.onValue = onValue;
		tween.curve = curve;
		return tween;
	}

	void Update()
	{
		// A zero or negative duration gives a share of 1, so the first Update finishes the tween.
		float share = duration > 0 ? (Time.time - startTime) / duration : 1;
		if (share < 1) {
			onValue(Ease(share));
			return;
		}
		onValue(1);
		if (destroyCarrier) Destroy(gameObject);
		else Destroy(this);
	}

	float Ease(float t)
	{
		switch (curve) {
		case EasingCurvesType.EaseInOutCubic:
		default:
			// Cubic ease in and out: t = 0.25 gives 4 × 0.015625 = 0.0625, and t = 0.75 gives 1 −
			// 0.5³ / 2 = 0.9375; both halves give 0.5 at t = 0.5.
			return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(2 - 2 * t, 3) / 2;
		}
	}
}
