// Stand-in for LitJson's JsonToken (the project's copy, which had Single).
namespace LitJson
{
	public enum JsonToken
	{
		None,
		ObjectStart,
		PropertyName,
		ObjectEnd,
		ArrayStart,
		ArrayEnd,
		Int,
		Long,
		Double,
		Single,
		String,
		Boolean,
		Null
	}
}
