// Stands in for ProudNet's Nettention.Proud.ErrorInfo: the outcome handed to NetClient's handlers.
namespace Nettention.Proud
{
	public class ErrorInfo
	{
		public ErrorType errorType;

		public ErrorInfo(ErrorType errorType)
		{
			this.errorType = errorType;
		}

		public override string ToString()
		{
			return errorType.ToString();
		}
	}
}
