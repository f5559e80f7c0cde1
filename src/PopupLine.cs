/*
 * Describes a component member chosen by name, with its member kind and type and a slash-separated
 * key; an entry built from a key alone has no target.
 */
using UnityEngine;

[System.Serializable]
public class PopupLine {
	
	public string component;
	public ReflectionTargetType type;
	public string target;
	public string targetTypeStr;
	public string key;

	public PopupLine() : this( ".Nothing" ){ }
	public PopupLine( string keyStr ) {
		component = string.Empty;
		type = ReflectionTargetType.None;
		target = string.Empty;
		targetTypeStr = string.Empty;
		key = keyStr;
	}

	/// <summary>
	/// Key example: component "Rigidbody", Property, target "mass" and type float give
	/// "Rigidbody/Properties/Single mass". A Method named Sleep with type void gives
	/// "Rigidbody/Methods/Sleep (Void)". For any other kind the key stays null.
	/// </summary>
	public PopupLine( string compoName, ReflectionTargetType typ, string targName, System.Type targType ) {
		component = compoName;
		type = typ;
		target = targName;
		targetTypeStr = (targType == null) ? "NULL" : targType.AssemblyQualifiedName;
		
		string tname = ( targType != null ) ? targType.Name : string.Empty;
		switch( type ){
			case ReflectionTargetType.Property : key = component+"/Properties/" + tname + " " + target; break;
			case ReflectionTargetType.Field    : key = component+"/Fields/" + tname + " "  + target; break;
			case ReflectionTargetType.Method   : key = component+"/Methods/" + target + " ("  + tname + ")"; break;
		}
	}

	public System.Type targetType{
		get{ return System.Type.GetType( targetTypeStr ); }
	}

	public static PopupLine Empty{
		get{ return new PopupLine(".Nothing"); }
	}
}
