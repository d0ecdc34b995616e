using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Keeps the characters chosen as enchant sources in the order chosen, shown front-packed in the
/// slot array. Removing one shifts the later ones forward, so slots A, B, C become A, C, empty
/// after B goes. Entries are matched by csn, so one character can't be listed twice.
/// </summary>
public class SourceCharacterSlotContainer : MonoBehaviour 
{
	public SourceCharacterSlot[] sourceCharacterSlot;

	private List<CharacterData> mSourceCharacterDataList = new List<CharacterData>();

	public List<CharacterData> SourceCharacterDataList { get { return mSourceCharacterDataList; } }

	public bool isFullSlot()
	{
		// Full when every slot has a character.
		return mSourceCharacterDataList.Count == sourceCharacterSlot.Length;
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}

	/// <summary>
	/// False when a character with the same csn is already listed.
	/// </summary>
	public bool AddAble(CharacterData data)
	{
		bool isAdd = true;
		for(int i = 0; i < mSourceCharacterDataList.Count; ++i)
		{
			if(mSourceCharacterDataList[i]!=null
				&& mSourceCharacterDataList[i].csn == data.csn)
			{
				isAdd = false;
				break;
			}
		}
		return isAdd;
	}
	
	/// <summary>
	/// Fills the next free slot, so callers must check isFullSlot first, or the index runs past the
	/// slot array.
	/// </summary>
	public void AddCharacterSlot(CharacterData data)
	{
		sourceCharacterSlot[mSourceCharacterDataList.Count].SetData(data);
		mSourceCharacterDataList.Add(data);
	}
	
	public void RemoveCharacterSlot(CharacterData data)
	{
		for(int i = 0; i < mSourceCharacterDataList.Count; ++i)
		{
			if(mSourceCharacterDataList[i]!=null
				&& mSourceCharacterDataList[i].csn == data.csn) 
			{
				RemoveCharacterSlot(i);
				break;
			}
		}
	}

	public void RemoveAllCharacterSlot()
	{
		mSourceCharacterDataList.Clear();
		for (int i = 0; i < sourceCharacterSlot.Length; ++i)
		{
			sourceCharacterSlot[i].SetData(null);
		}
	}
	
	private void RemoveCharacterSlot(int index)
	{
		mSourceCharacterDataList.RemoveAt(index);
		
		// Redraws every slot so entries after the removed one shift forward and the free slots at
		// the end show empty.
		for(int i=0; i<sourceCharacterSlot.Length; i++)
		{
			if(i<mSourceCharacterDataList.Count)
			{
				sourceCharacterSlot[i].SetData(mSourceCharacterDataList[i]);
			}
			else 
			{
				sourceCharacterSlot[i].SetData(null);
			}
		}
	}

	public bool IsSelectSlot(CharacterData data)
	{
		bool rst = false;
		for(int i = 0; i < mSourceCharacterDataList.Count; ++i)
		{
			if(mSourceCharacterDataList[i].csn == data.csn)
			{
				rst = true;
				break;
			}
		}
		return rst;
	}
}
