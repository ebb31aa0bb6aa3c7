using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds table assets and builds their lookup dictionaries when the scene starts.
/// </summary>
public class TGTableValidator : MonoBehaviour
{
	//* 테이블 객체 추가하여 저장
	public List<TGTableBase> Tables = new List<TGTableBase>();

	/// <summary>
	/// Weak reference so the static accessor does not keep a destroyed component alive.
	/// </summary>
	static WeakReference s_Instance = new WeakReference(null);

    // Go through every currently loaded assembly to find the type.
    public static Type GetType (string TypeName)
    {
	    // Try Type.GetType() first. This will work with types defined
	    // by the Mono runtime, in the same assembly as the caller, etc.
		var type = Type.GetType(TypeName);
	    if (type != null) return type;

	    // Fallback searches Unity's default script assembly for types outside the caller's.
	    var assemblyName = "Assembly-CSharp";
	    var assembly = Assembly.LoadWithPartialName(assemblyName);
	    if (assembly == null) return null;

	    // If the TypeName is a full name, then we can try loading the defining assembly directly
		return assembly.GetType(TypeName);
    }
	
	void Awake()
	{
		s_Instance.Target = this;
		for (int i = 0; i < Tables.Count; i++) 
		{
			// Unity's overloaded bool check skips null or destroyed entries.
			if (Tables [i]) 
			{
				// Only rebuilds dictionaries from lists already in the asset; PopulateDataTable is
				// not called here.
				Tables [i].ResetDictionary ();
			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
	}

	public static TGTableValidator Instance
	{
		get { return (TGTableValidator)s_Instance.Target; }
	}
}
