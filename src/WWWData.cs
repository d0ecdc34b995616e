using UnityEngine;

/// <summary>
/// www 데이터.
/// </summary>
public class WWWData : System.IDisposable, System.ICloneable
{
	public bool retry = true;										///< 실패시 재시도여부.
    public WWW www = null;											///< www 객체.
    public WWWForm form = null;										///< www 폼.
    public string url = null;										///< url.
    public GameObject receiver = null;								///< 수신 게임오브젝트.
    public string successMethod = null;								///< 성공메시지 함수 명.
    public string failMethod = null;								///< 실패메시지 함수 명.
    public int retryCount = 0;										///< 재시도 횟수.
    public int failedReason = 0;									///< 실패 이유.
    /// <summary>
    /// Any nonzero failedReason reads as failed. Setting true stores 1 and setting false stores 0,
    /// so a specific reason code is overwritten by the setter.
    /// </summary>
    public bool failed { get { return (failedReason != 0); } set { failedReason = (value ? 1 : 0); } }
    public bool allowNextKeyError = true;							///< 넥스트키 오류 처리 여부.
    public bool isGamePacket = false;                               ///< 게임패킷여부.
    public bool encoded = false;									///< 인코딩 여부.
	
	/// <summary>
	/// Clone this instance.
	/// </summary>
    public object Clone()
    {
		// The clone copies the request and retry state but not www or failedReason, so it starts
		// with no WWW object and failed false. retryCount carries over, so repeated cloning keeps
		// counting down.
		return new WWWData(){form = form, url = url, receiver = receiver, successMethod = successMethod,
			failMethod = failMethod, isGamePacket = isGamePacket, encoded = encoded, retryCount = retryCount,
			retry = retry, allowNextKeyError = allowNextKeyError};
    }
	
	/// <summary>
	/// 메모리 정리
	/// </summary>
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
		}

        // Only the WWW reference is dropped. form, url and receiver survive, so a disposed WWWData
        // can still be resent by RetryGet.
        www = null;
    }
	
	~WWWData()
	{
		Dispose(false);
	}
}
