/// <summary>
/// Kind of member a SequenceElement's reflTarget names; the menu's slide uses Property.
/// </summary>
public enum ReflectionTargetType { None, Property, Field, Method }
