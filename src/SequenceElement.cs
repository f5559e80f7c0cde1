/*
 * Sets a property, field or method on a named component of each target GameObject by reflection,
 * either at once or tweened over tweenDuration. Play checks its inputs, picks a setter from
 * reflTargetType and applies it to each non-null target that has the component; argTarget gives
 * the end value and startArgTarget the tween's start.
 */
using UnityEngine;
using System;
using System.Reflection;

[System.Serializable]
public class SequenceElement
{
	public string name = "NewElement";
	public bool enabled = true;
	public bool waitDelay;
	public bool waitDuration;
	public float delay;
	public float duration;
	private bool _isPlaying;

	public GameObject[] goTargets;
	public string componentTarget;
	public string reflTarget;
	public PolyTypeObject argTarget;
	public bool useCurrentValue;
	public PolyTypeObject startArgTarget;
	public bool useCurrentStartValue;

	public ReflectionTargetType reflTargetType = ReflectionTargetType.None;

	public bool tween;
	public float tweenDuration = 1.0f;
	public uTween.EasingCurvesType easeCurveType = uTween.EasingCurvesType.EaseInOutCubic;

	public bool foldOut;

	public PopupContent popupContent;

	public SequenceElement() : this("NewElement")
	{
	}

	public SequenceElement(string n)
	{
		name = n;
		popupContent = new PopupContent();
		// One null slot; Play skips null targets, so a new element does nothing until a target is
		// assigned.
		goTargets = new GameObject[1];
		argTarget = new PolyTypeObject();
		startArgTarget = new PolyTypeObject();
	}

	public bool isPlaying {
		get { return _isPlaying; }
		set {
			_isPlaying = value;
		}
	}

	public void Play()
	{
		if (string.IsNullOrEmpty(componentTarget)) {
			Debug.LogWarning("Component target is empty");
			return;
		} 
		if (argTarget == null) {
			Debug.LogWarning("Argument target is null");
			return;
		}

		Func<Component, string, PolyTypeObject, PolyTypeObject, bool> setFunction = null;
		switch (reflTargetType) {
		case ReflectionTargetType.Property:
			setFunction = SetPropertyValue;
			break;
		case ReflectionTargetType.Field:
			setFunction = SetFieldValue;
			break;
		case ReflectionTargetType.Method:
			setFunction = SetMethodValue;
			break;
		case ReflectionTargetType.None:
		default:
			// None, or any other value, leaves the targets untouched.
			return;
		}
		if (setFunction != null)
		foreach (GameObject go in goTargets) {
			if (go != null) {
				// The component is looked up by its type name string; a GameObject lacking it is
				// logged and skipped.
				Component c = go.GetComponent(componentTarget);
				if (c != null) {
					setFunction(c, reflTarget, startArgTarget, argTarget);
				} else {
					Debug.Log("Component not found : "+componentTarget+" name : "+go.name);
				}
			}
		}
	}

	bool SetPropertyValue(Component c, string propertyName, PolyTypeObject startArg, PolyTypeObject arg)
	{
		// The property is looked up by reflTarget. If none matches nothing happens, yet true is
		// still returned; Play ignores the result.
		PropertyInfo propInfo = c.GetType().GetProperty(reflTarget);
		if (propInfo != null) {
			object value = arg.value;
			if (tween) {
				// With useCurrentValue or useCurrentStartValue, the end or start value is read
				// from the component once, now, before the tween starts.
				value = useCurrentValue ? propInfo.GetValue(c, null) : value;
				object startValue = useCurrentStartValue ? propInfo.GetValue(c, null) : startArg.value;
				PolyTypeObject.PolyType polyType = arg.current;
				// Each tween gets its own new GameObject; the callback receives t and writes
				// PolyTypeObject.Lerp's result for the argument's current type.
				GameObject tweenGO = new GameObject();
				uTween.AddTween(tweenGO, true, tweenDuration, t =>
							{
								propInfo.SetValue(c, PolyTypeObject.Lerp(startValue, value, t, polyType), null);
							}, easeCurveType);
			} else {
				propInfo.SetValue(c, value, null);
			}
		}
		return true;
	}

	bool SetFieldValue(Component c, string fieldName, PolyTypeObject startArg, PolyTypeObject arg)
	{
		object value = arg.value;
		PolyTypeObject.PolyType polyType = arg.current;
		FieldInfo fieldInfo = c.GetType().GetField(reflTarget);
		if (fieldInfo != null) {
			if (tween) {
				// Fields and methods always take the start value from startArg; the useCurrent
				// flags are read only in the property path.
				object startValue = startArg.value;
				GameObject tweenGO = new GameObject();
				uTween.AddTween(tweenGO, true, tweenDuration, t =>
							{
								fieldInfo.SetValue(c, PolyTypeObject.Lerp(startValue, value, t, polyType));
							}, easeCurveType);
			} else {
				fieldInfo.SetValue(c, value);
			}
		}
		return true;
	}

	bool SetMethodValue(Component c, string propertyName, PolyTypeObject startArg, PolyTypeObject arg)
	{
		object value = arg.value;
		Type valueType = arg.type;
		PolyTypeObject.PolyType polyType = arg.current;
		// With a type, only an overload taking exactly that one parameter type matches; with none,
		// only a parameterless method.
		MethodInfo methodInfo = c.GetType().GetMethod(reflTarget, valueType != null ? new[] { valueType } : new System.Type[] {});
		if (methodInfo != null) {
			if (tween) {
				object startValue = startArg.value;
				GameObject tweenGO = new GameObject();
				uTween.AddTween(tweenGO, true, tweenDuration, t =>
							{
								methodInfo.Invoke(c, new object[] { PolyTypeObject.Lerp(startValue, value, t, polyType) });
							}, easeCurveType);
			} else {
				// A null type invokes with no arguments, matching the parameterless lookup above.
				methodInfo.Invoke(c, valueType != null ? new[] { value } : null);
			}
		}
		return true;
	}
}
