/*
 * Base for data tables: PopulateDataTable loads rows, and ResetDictionary rebuilds the lookups.
 */
using UnityEngine;

public class TGTableBase : ScriptableObject
{
	public TGTableBase() {}

	public virtual void PopulateDataTable()
	{
	}

	//* 인덱스에_Key가_변경되는_경우_호출
	public virtual void ResetDictionary()
	{
	}
}
