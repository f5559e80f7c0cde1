/*
 * Holds one value of one of several kinds in a serializable form: each kind has its own field, and
 * current records which one is live. The constructors and the implicit conversions from plain
 * values all go through the private SetValue overloads, which store the value and set current
 * together. value and type read back only the live field, while the implicit conversions to plain
 * types return their own field whatever current says. Lerp blends two boxed values of a given
 * kind. PolyEnum keeps an enum as a type name plus a member name so it can be serialized.
 */
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
public class PolyTypeObject{

	public enum PolyType { String, Enum, Integer, Float, Bool, Color, Vec2, Vec3, Vec4, Unity, None };

	/// <summary>
	/// Stores an enum as two strings, the assembly-qualified type name and the member name, so it
	/// can be serialized and resolved again later.
	/// </summary>
	[System.Serializable]
	public class PolyEnum{
		public string type;
		public string value;

		/// <summary>
		/// The default has no enum type: type becomes empty, and toEnum then returns null.
		/// </summary>
		public PolyEnum() : this( null, string.Empty ){ }
		public PolyEnum( Type enumType, string enumValue ){
			type = (enumType == null) ? string.Empty : enumType.AssemblyQualifiedName;
			value = enumValue;
		}
		
		/// <summary>
		/// Resolves the stored name back to a Type; Type.GetType returns null when the name cannot
		/// be resolved.
		/// </summary>
		public Type systemType{
			get{ return Type.GetType( type ); }
		}
		
		public Enum toEnum{
			get{
				if( string.IsNullOrEmpty(type) ) { return null; }
				
				// Collects every member of the enum and returns the first whose ToString equals
				// value, or null when none match; for example, value "Left" on an enum with
				// members Left and Right yields Left. The comparison is exact, so case matters.
				Array values = Enum.GetValues( systemType );
				Enum[] ev = new Enum[ values.Length ];
				for( int i = 0; i < ev.Length; ++i ){
					ev[ i ] = (Enum)values.GetValue( i );
				}

				Enum e = ev.FirstOrDefault( (Enum e2) => {
					return (e2.ToString() == value);
				});
				return e;
			}
		}
	}

	/// <summary>
	/// Tag for the live field below; the SetValue overloads set it together with that field.
	/// </summary>
	public PolyType current = PolyType.None;
	public string strValue;
	public PolyEnum enumValue;
	public int intValue;
	public float floatValue;
	public bool boolValue;
	public Color colorValue;
	public Vector2 vec2Value;
	public Vector3 vec3Value;
	public Vector4 vec4Value;
	public UnityEngine.Object objValue;


	/// <summary>
	/// Starts every field at a neutral value (bool true, colour white) with no kind selected. The
	/// typed constructors chain here, so strValue and enumValue are not null.
	/// </summary>
	public PolyTypeObject (){
		strValue = string.Empty;
		enumValue = new PolyEnum();
		intValue = 0;
		floatValue = 0;
		boolValue = true;
		colorValue = Color.white;
		vec2Value = Vector2.zero;
		vec3Value = Vector3.zero;
		vec4Value = Vector4.zero;
		objValue = null;

		current = PolyType.None;
	}

	/// <summary>
	/// Picks the kind from a Type and stores that kind's default. This overload does not chain to
	/// the parameterless one, so the other fields keep C# defaults (null strings and enumValue,
	/// false bool). For a Type not listed here nothing is set, and current stays None.
	/// </summary>
	public PolyTypeObject( Type t ) {
		if( t == typeof( string ) ){
			SetValue( string.Empty );
		}else if( t == typeof( PolyEnum) ){
			SetValue( new PolyEnum() );
		}else if( t == typeof(int) ){
			SetValue( 0 );
		}else if( t == typeof(float) ){
			SetValue( 0f );
		}else if( t == typeof(bool) ){
			SetValue( false );
		}else if( t == typeof( Color) ){
			SetValue( Color.white );
		}else if( t == typeof( Vector2 ) ){
			SetValue( Vector2.zero );
		}else if( t == typeof( Vector3) ){
			SetValue( Vector3.zero );
		}else if( t == typeof( Vector4) ){
			SetValue( Vector4.zero );
		}else if( t == typeof( UnityEngine.Object) ){
			// The cast selects the UnityEngine.Object overload of SetValue, so current becomes
			// Unity.
			SetValue( ( UnityEngine.Object )null );
		}
	}

	public PolyTypeObject( string strVal ) : this() { SetValue(strVal); }
	public PolyTypeObject( PolyEnum enumVal ) : this() { SetValue(enumVal); }
	public PolyTypeObject( int intVal ) : this() { SetValue(intVal); }
	public PolyTypeObject( float floatVal ) : this() { SetValue(floatVal); }
	public PolyTypeObject( bool boolVal ) : this() { SetValue(boolVal); }
	public PolyTypeObject( Color colorVal ) : this() { SetValue(colorVal); }
	public PolyTypeObject( Vector2 vec2Val ) : this() { SetValue(vec2Val); }
	public PolyTypeObject( Vector3 vec3Val ) : this() { SetValue(vec3Val); }
	public PolyTypeObject( Vector4 vec4Val ) : this() { SetValue(vec4Val); }
	public PolyTypeObject( UnityEngine.Object objVal ) : this() { SetValue( objVal ); }


	/// <summary>
	/// Returns the live field boxed as object, or null for None; the Enum kind resolves through
	/// PolyEnum.toEnum.
	/// </summary>
	public object value{
		get{
			switch( current ){
				case PolyType.None   : return null;
				case PolyType.String : return strValue;
				case PolyType.Enum   : return enumValue.toEnum;
				case PolyType.Integer: return intValue;
				case PolyType.Float  : return floatValue;
				case PolyType.Bool   : return boolValue;
				case PolyType.Color  : return colorValue;
				case PolyType.Vec2   : return vec2Value;
				case PolyType.Vec3   : return vec3Value;
				case PolyType.Vec4   : return vec4Value;
				// Unity's overloaded == treats a destroyed object as null, so a destroyed
				// reference reads back as null here.
				case PolyType.Unity  : return IsNull( objValue ) ? null : objValue;
				default              : return null;
			}
		}
	}

	public Type type{
		get{
			switch( current ){
				case PolyType.None   : return null;
				case PolyType.String : return typeof(string);
				case PolyType.Enum   : return enumValue.systemType;
				case PolyType.Integer: return typeof(int);
				case PolyType.Float  : return typeof(float);
				case PolyType.Bool   : return typeof(bool);
				case PolyType.Color  : return typeof(Color);
				case PolyType.Vec2   : return typeof(Vector2);
				case PolyType.Vec3   : return typeof(Vector3);
				case PolyType.Vec4   : return typeof(Vector4);
				// Gives the runtime type of the held object, so a Material reference yields
				// typeof(Material) rather than UnityEngine.Object.
				case PolyType.Unity  : return (objValue != null) ? objValue.GetType() : null;
				default              : return null;
			}
		}
	}

	void SetValue( string strVal ){ strValue = strVal; current = PolyType.String; }
	void SetValue( PolyEnum enumVal ){ enumValue = enumVal; current = PolyType.Enum; }
	void SetValue( int intVal ){ intValue = intVal; current = PolyType.Integer; }
	void SetValue( float floatVal ){ floatValue = floatVal; current = PolyType.Float; }
	void SetValue( bool boolVal ){ boolValue = boolVal; current = PolyType.Bool; }
	void SetValue( Color colorVal ){ colorValue = colorVal; current = PolyType.Color; }
	void SetValue( Vector2 vec2Val ){ vec2Value = vec2Val; current = PolyType.Vec2; }
	void SetValue( Vector3 vec3Val ){ vec3Value = vec3Val; current = PolyType.Vec3; }
	void SetValue( Vector4 vec4Val ){ vec4Value = vec4Val; current = PolyType.Vec4; }
	void SetValue( UnityEngine.Object objVal ){ objValue = objVal; current = PolyType.Unity; }

	
	/// <summary>
	/// Blends a and b, which must box the type that matches the given kind. String, Unity, Bool and
	/// Enum cannot be blended, so they switch at the midpoint: t = 0.49 returns a and t = 0.5
	/// returns b, and either one may be null.
	/// </summary>
	public static object Lerp( object a, object b, float t, PolyType type ){
		switch ( type ) {
			case PolyType.None   : return null;
			case PolyType.String : return (t < 0.5f) ? a : b;
			case PolyType.Unity  : return (t < 0.5f) ? a : b;
			case PolyType.Bool   : return (t < 0.5f) ? a : b;
			case PolyType.Enum   : return (t < 0.5f) ? a : b;
		}
		// Only the numeric and vector kinds reach this point; a null on either side gives null
		// instead of failing the unboxing cast.
		if( a == null || b == null) return null;
		switch( type ){
			// Interpolates as float and then rounds: a = 0, b = 10, t = 0.33 gives 3.3, stored as
			// 3. Mathf.Lerp clamps t to the range 0 to 1.
			case PolyType.Integer: return Mathf.RoundToInt( Mathf.Lerp( (int)a, (int)b, t) );
			case PolyType.Float  : return Mathf.Lerp( (float)a, (float)b, t);
			case PolyType.Color  : return Color.Lerp( (Color)a, (Color)b, t);
			case PolyType.Vec2   : return Vector2.Lerp( (Vector2)a, (Vector2)b, t);
			case PolyType.Vec3   : return Vector3.Lerp( (Vector3)a, (Vector3)b, t);
			case PolyType.Vec4   : return Vector4.Lerp( (Vector4)a, (Vector4)b, t);
			default              : return null;
		}
	}

	/// <summary>
	/// Casting to UnityEngine.Object makes the comparison use Unity's == operator, which also
	/// reports destroyed objects as null.
	/// </summary>
	bool IsNull<T>( T obj ) where T : UnityEngine.Object {
		return ((UnityEngine.Object)obj == null);
	}



	/// <summary>
	/// These conversions read or build a field by kind without checking current: converting an
	/// object that holds a float to int returns intValue, which is 0 after the float constructor.
	/// </summary>
	public static implicit operator string( PolyTypeObject st ) { return st.strValue; }
	public static implicit operator PolyTypeObject( string arg ) { return new PolyTypeObject( arg ); }

	public static implicit operator PolyEnum( PolyTypeObject st ) { return st.enumValue; }
	public static implicit operator PolyTypeObject( PolyEnum arg ) { return new PolyTypeObject( arg ); }

	public static implicit operator int( PolyTypeObject st ) { return st.intValue; }
	public static implicit operator PolyTypeObject( int arg ) { return new PolyTypeObject( arg ); }

	public static implicit operator float( PolyTypeObject st ) { return st.floatValue; }
	public static implicit operator PolyTypeObject( float arg ) { return new PolyTypeObject( arg ); }

	public static implicit operator bool( PolyTypeObject st ) { return st.boolValue; }
	public static implicit operator PolyTypeObject( bool arg ) { return new PolyTypeObject( arg ); }

	public static implicit operator Color( PolyTypeObject st ) { return st.colorValue; }
	public static implicit operator PolyTypeObject( Color arg ) { return new PolyTypeObject( arg ); }

	public static implicit operator Vector2( PolyTypeObject st ) { return st.vec2Value; }
	public static implicit operator PolyTypeObject( Vector2 arg ) { return new PolyTypeObject( arg ); }

	public static implicit operator Vector3( PolyTypeObject st ) { return st.vec3Value; }
	public static implicit operator PolyTypeObject( Vector3 arg ) { return new PolyTypeObject( arg ); }

	public static implicit operator Vector4( PolyTypeObject st ) { return st.vec4Value; }
	public static implicit operator PolyTypeObject( Vector4 arg ) { return new PolyTypeObject( arg ); }

	public static implicit operator UnityEngine.Object( PolyTypeObject st ) { return st.objValue; }
	public static implicit operator PolyTypeObject( UnityEngine.Object arg ) { return new PolyTypeObject( arg ); }
}
