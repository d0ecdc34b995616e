/*
 * Wraps a server's enhance or evolve response as typed read-only properties. EnhanceSeverData
 * reads the top-level err and reason fields, and reads everything else from the nested detail
 * object. Its character property returns the JSON that EnhanceSeverCharacterData then wraps to
 * read the resulting character's fields. Every getter reads the stored JSON again on each access,
 * and nothing is cached.
 */
using UnityEngine;
public class EnhanceSeverData : JSONData
{
	public EnhanceSeverData(JSONObject data)
	{
		jsonData = data;
	}
	
	public int error
	{
		get
		{
			return jsonData.GetInt ( "err" );
		}
	}
	
	public string reason
	{
		get
		{
			return jsonData.GetString ( "reason" );
		}
	}
	
	public bool greatsuccess
	{
		get
		{
			return jsonData.GetJSONObject ( "detail" ).GetBoolean ( "greatsuccess" );
		}
	}
	
	public int enhance_cnt
	{
		get
		{
			return jsonData.GetJSONObject ( "detail" ).GetInt ( "enhance_cnt" );
		}
	}
	
	public int evolve_cnt
	{
		get
		{
			return jsonData.GetJSONObject ( "detail" ).GetInt ( "evolve_cnt" );
		}
	}
	
	public int tutorial_step
	{
		get
		{
			return jsonData.GetJSONObject ( "detail" ).GetInt ( "tutorial_step" );
		}
	}
	
	/// <summary>
	/// This csn is a string, but on EnhanceSeverCharacterData it is an int; callers parse this one
	/// with Convert.ToInt64.
	/// </summary>
	public string csn
	{
		get
		{
			return jsonData.GetJSONObject ( "detail" ).GetString ( "csn" );
		}
	}
	
	/// <summary>
	/// Holds the ids of the consumed material characters as strings; callers convert each one with
	/// Convert.ToInt32.
	/// </summary>
	public string[] mcsn
	{
		get
		{
			return jsonData.GetJSONObject ( "detail" ).GetStringArray ( "m_csn" );
		}
	}
	
	public JSONObject character
	{
		get
		{
			return jsonData.GetJSONObject ( "detail" ).GetJSONObject ( "character" );
		}
	}
	
	public int coin
	{
		get
		{
			return jsonData.GetJSONObject ( "detail" ).GetInt ( "coin" );
		}
	}
}

public class EnhanceSeverCharacterData : JSONData
{
	public EnhanceSeverCharacterData(JSONObject data)
	{
		jsonData = data;
	}
	
	public int enhanceLv
	{
		get
		{
			return jsonData.GetInt ( "enchant_lv" );
		}
	}
	public int enhancePoint
	{
		get
		{
			return jsonData.GetInt ( "enchant_pnt" );
		}
	}
	public int ctype
	{
		get
		{
			return jsonData.GetInt ( "ctype" );
		}
	}
	public int csn
	{
		get
		{
			return jsonData.GetInt ( "csn" );
		}
	}
	public int exp
	{
		get
		{
			return jsonData.GetInt ( "exp" );
		}
	}
	
	public int grade
	{
		get
		{
			return jsonData.GetInt ( "grade" );
		}
	}
	
	public int level
	{
		get
		{
			return jsonData.GetInt ( "lv" );
		}
	}
	
	public bool new_char_hist
	{
		get
		{
			// Any nonzero new_char_hist value reads as true, and zero reads as false.
			return jsonData.GetInt ( "new_char_hist" ) == 0 ? false : true;
		}
	}	
}
