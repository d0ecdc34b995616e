/*
 * Holds a JSONObject for subclasses, which read fields by key through protected getters that
 * forward to the matching JSONObject lookup. SetJsonData must be called first, because jsonData
 * starts null.
 */
using UnityEngine;

public class JSONData {
	
	protected JSONObject jsonData;
	public JSONData(){}

	public void SetJsonData(JSONObject data)
	{
		jsonData = data;
	}
	
	protected string _getStringData(string key)
	{
		return jsonData.GetString(key);
	}
	protected int _getIntegerData(string key)
	{
		return jsonData.GetInt(key);
	}
	protected bool _getBoolData(string key)
	{
		return jsonData.GetBoolean(key);
	}
	protected long _getLongData(string key)
	{
		return jsonData.GetLong(key);
	}
	protected float _getFloatData(string key)
	{
		return jsonData.GetFloat(key);
	}
	protected short _getShortData(string key)
	{
		return jsonData.GetShort(key);
	}
	protected JSONObject _getObjectData(string key)
	{
		return jsonData.GetJSONObject(key);
	}
	protected JSONObject[] _getObjectArrayData(string key)
	{
		return jsonData.GetJSONArray(key);
	}
	protected int[] _getIntArrayData(string key)
	{
		return jsonData.GetIntArray(key);
	}
	protected long[] _getLongArrayData(string key)
	{
		return jsonData.GetLongArray(key);
	}
	protected bool [] _getBooleanArrayData(string key)
	{
		return jsonData.GetBooleanArray(key);
	}
	protected double[] _getDoubleArrayData(string key)
	{
		return jsonData.GetDoubleArray(key);
	}
	
	//파싱한 데이터가 제대로 되었는지 테스트 용도
	public virtual bool Parse(JSONObject reader)
	{
		// The base version reads nothing and always reports success; subclasses override it to
		// check their parsed fields.
		return true;
	}
}  
