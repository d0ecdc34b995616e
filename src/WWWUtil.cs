/*
 * Sends HTTP requests to the game server or to absolute URLs, and hands each reply to a caller's
 * GameObject through SendMessage with the named success or fail method. Get and its variants fill
 * a WWWData, which a coroutine (GetRoutine, GetRoutineWithoutLock or PostSSL_Routine) sends and
 * then answers. Game packets carry a rolling nextkey from CryptUtil that GetRoutine takes from the
 * reply, and they may have their query encoded into a form field. Network failures go through
 * Retry or CheckRetry_PostSSL, which resend up to MAX_RETRY times before a popup offers RetryGet
 * or Retry_PostSSL, using the request kept in the static data_. CachedGet adds a time-limited text
 * cache on top of Get, with one pending miss at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// WWW 유틸.
/// </summary>
public class WWWUtil : MonoBehaviour
{
	/// <summary>
	/// One cached reply. text is the server reply, timeStamp is the Time.realtimeSinceStartup
	/// seconds when it was stored, and timeOut is its lifetime in seconds. UpdateCacheList drops
	/// the entry once now minus timeStamp reaches timeOut, so an entry stored at 100 with a timeOut
	/// of 900 goes at the first check at or after 1000.
	/// </summary>
	private class CacheData
	{
		public string text;
		public float timeStamp;
		public float timeOut;
	}
	
	/// <summary>
	/// Seconds before GetRoutine and GetRoutineWithoutLock give up on a request; PostSSL_Routine
	/// uses its own 30 seconds instead.
	/// </summary>
	const float TIMEOUT = 15f;									///< 타임아웃.
	/// <summary>
	/// Retry budget. With the post-decrement checks in Retry and CheckRetry_PostSSL, 3 means three
	/// resends after the first attempt (four sends in all) before the popup appears.
	/// </summary>
	const int MAX_RETRY = 3;									///< 최대 재시도 횟수.
	static WWWUtil instance_ = null;							///< 인스턴스
	/// <summary>
	/// The single request that a popup's retry button resends. A later failure overwrites it, so
	/// only the most recent failed request can be retried.
	/// </summary>
	static WWWData data_ = null;								///< 데이터.
    /// <summary>
    /// Cached reply texts keyed by the raw param given to CachedGet. The table is static, so
    /// entries outlive this component and are emptied only by Reset or expiry.
    /// </summary>
    static Dictionary<string, CacheData> cacheTable_ = new Dictionary<string, CacheData>();
    /// <summary>
    /// Scratch list for expired keys, because removing from cacheTable_ while enumerating it would
    /// throw.
    /// </summary>
    static List<string> cacheRemoveList = new List<string>();

    /// <summary>
    /// Holds the receiver of the CachedGet whose reply is pending; its url is null when none is.
    /// </summary>
    WWWData cachePacketData_ = new WWWData();
    /// <summary>
    /// Lifetime in seconds for the pending cache miss, copied into its entry when onSuccessCache
    /// stores the reply.
    /// </summary>
    float cacheTimeout_ = 0;

    /// <summary>
    /// Invalid-key replies since the last Reset; five of them make CheckNextKeyError end the
    /// session.
    /// </summary>
    static int nextKeyErrCount_;								///< 넥스트 키 오류 횟수.
    /// <summary>
    /// Invalid-key replies in a row. Any successful or ordinarily failed game reply resets it to
    /// zero, and three in a row make CheckNextKeyError end the session.
    /// </summary>
    static int nextKeySeqErrCount_;								///< 계속된 넥스트 키 오류 횟수.

	// MonoBehaviour overrides.
	void OnDestroy()
	{
		// Clearing the statics lets the next access to instance find or create a fresh component,
		// and drops the pending retry request.
		instance_ = null;
		data_ = null;
	}

    /// <summary>
    /// Http GET 방식 요청.
    /// </summary>
    /// <param name="param">파라미터.</param>
    /// <param name="receiver">반환 수신 객체.</param>
    /// <param name="successMethod">성공 함수.</param>
    /// <param name="failMethod">실패 함수.</param>
	/// <param name="retry">재시도 여부.</param>
    public void Get(string param, GameObject receiver, string successMethod, string failMethod = "", bool retry = true, bool allowNextKeyError = true)
	{
		WWWData data = new WWWData();

        data.www = null;

        // Absolute URLs are sent as given, with no nextkey, encoding or game-packet handling;
        // anything else is a path appended to ServerInfo.url.
        if (param.StartsWith("http://") || param.StartsWith("https://"))
        {
            data.url = param;

            data.isGamePacket = false;
        }
        else
        {
            data.url = ServerInfo.url;

            // The current key rides on every game request as a query parameter, joined with ? or &
            // depending on whether a query already exists; for example "shop/list" with key K
            // becomes "shop/list?nextkey=K".
            if (!string.IsNullOrEmpty(CryptUtil.nextPacketKey))
            {
                if (!param.Contains("?"))
                {
                    param += string.Format("?nextkey={0}", CryptUtil.nextPacketKey);
                }
                else
                {
                    param += string.Format("&nextkey={0}", CryptUtil.nextPacketKey);
                }
            }

            if (ServerInfo.encode)
            {
                // With encoding on, only the part after the first ? is hidden. For "a/b?x=1" the
                // request goes to ServerInfo.url + "a/b", and form field epp holds myData.sid
                // followed by Encode("x=1"). Having a form makes GetRoutine send a POST; with no ?
                // nothing is encoded.
                int pos = param.IndexOf('?');

                if (pos < 0)
                {
                    data.url += param;
                }
                else
                {
                    data.url += param.Substring(0, pos);

                    // Marks the reply as encoded, so GetRoutine runs it through Decode before
                    // unescaping.
                    data.encoded = true;

                    string epp = FriendManager.instance.myData.sid + Encode(param.Substring(pos + 1));
                    data.form = new WWWForm();
                    data.form.AddField("epp", epp);
                }
            }
            else
            {
                data.url += param;
            }

            // Game packets get reply parsing, error routing and nextkey tracking in GetRoutine.
            data.isGamePacket = true;
        }

        data.receiver = receiver;
        data.successMethod = successMethod;
        data.failMethod = failMethod;
		data.failed = false;
		data.retryCount = MAX_RETRY;
		data.retry = retry;
		data.allowNextKeyError = allowNextKeyError;
		
		Debug.Log(string.Format("[HTTP] URL : {0}, Params : {1}", data.url, param));

        // The progress indicator stays up until GetRoutine hides it after the reply or the
        // failure.
        ProgressUI.instance.Show();

        StartCoroutine("GetRoutine", data);
    }

    /// <summary>
    /// HTTP Get 방식 요청 (URL 구조체 포멧)
    /// </summary>
    /// <param name="param">URL 구조체 패킷</param>
    /// <param name="receiver">콜백 수신 객체</param>
    /// <param name="successMethod">성공 콜백 함수</param>
    /// <param name="failMethod">실패 콜백 함수</param>
    public void Get2(string param,
        GameObject receiver, string successMethod, string failMethod = "")
    {
        WWWData data = new WWWData();

        data.www = null;

        // Any param containing "http" anywhere is used as a full URL; otherwise it is appended to
        // ServerInfo.url with no nextkey and no encoding.
        if (param.Contains("http") == true)
        {
            data.url = param;
        }
        else
        {
            data.url = ServerInfo.url + param;
        }

        // Always a non-game packet, so GetRoutine passes the unescaped reply straight to
        // successMethod without any error checks.
        data.isGamePacket = false;

        data.receiver = receiver;
        data.successMethod = successMethod;
        data.failMethod = failMethod;
        data.failed = false;
        data.retryCount = MAX_RETRY;
        data.retry = true;
        data.allowNextKeyError = false;

        Debug.Log(string.Format("[HTTP] URL : {0}, Params : {1}", data.url, param));

        ProgressUI.instance.Show();

        StartCoroutine("GetRoutine", data);
    }
    /// <summary>
    /// Http GET 락 없이 방식 요청.
    /// </summary>
    /// <param name="param">파라미터.</param>
    /// <param name="successMethod">성공 함수.</param>
    /// <param name="failMethod">실패 함수.</param>
    public void GetWithoutLock(string param, GameObject receiver, string successMethod, string failMethod = "")
    {
        WWWData data = new WWWData();

        data.www = null;

        if (param.StartsWith("http://") || param.StartsWith("https://"))
        {
            data.url = param;

            data.isGamePacket = false;
        }
        else
        {
            // Builds the URL and epp field the same way as Get, except that no nextkey is
            // appended.
            data.url = ServerInfo.url;

            if (ServerInfo.encode)
            {
                int pos = param.IndexOf('?');

                if (pos < 0)
                {
                    data.url += param;
                }
                else
                {
                    data.url += param.Substring(0, pos);

                    data.encoded = true;

                    string epp = FriendManager.instance.myData.sid + Encode(param.Substring(pos + 1));
                    data.form = new WWWForm();
                    data.form.AddField("epp", epp);
                }
            }
            else
            {
                data.url += param;
            }

            data.isGamePacket = true;
        }

        data.receiver = receiver;
        data.successMethod = successMethod;
        data.failMethod = failMethod;
        data.failed = false;
        data.retryCount = MAX_RETRY;

        Debug.Log(string.Format("[HTTP ASYNC] URL : {0}, Params : {1}", data.url, param));

        // Runs without ProgressUI and without retries; errors are only reported to failMethod.
        StartCoroutine("GetRoutineWithoutLock", data);
    }

    /// <summary>
    /// 캐쉬 옵션이 들어간 Get요청.
    /// </summary>
    /// <param name="param">파라미터.</param>
    /// <param name="receiver">반환 수신 객체.</param>
    /// <param name="successMethod">성공 함수.</param>
    /// <param name="failMethod">실패 함수.</param>
    /// <param name="timeOut">유지시간.</param>
    public void CachedGet(string param, GameObject receiver, string successMethod, string failMethod = "", float timeOut = 900)
    {
        // Expired entries are purged first, so a stale reply is never served.
        UpdateCacheList();

        // The key is the raw param, taken before nextkey is appended. A miss with none other
        // waiting routes the reply through onSuccessCache and onFailCache on this object.
        if (!cacheTable_.ContainsKey(param))
        {
            // While another miss waits for its reply, this one is sent uncached, straight to its
            // receiver, so each reply reaches the caller that asked for it.
            if (null != cachePacketData_.url)
            {
                Get(param, receiver, successMethod, failMethod);
                return;
            }

            // Marks a miss as pending and remembers who should get the reply; onSuccessCache or
            // onFailCache clears url again.
            cachePacketData_.url = param;
            cachePacketData_.receiver = receiver;
            cachePacketData_.successMethod = successMethod;
            cachePacketData_.failMethod = failMethod;

            cacheTimeout_ = timeOut;

            // The request is routed to this object's own handlers, which store the text and then
            // forward it.
            Get(param,base.gameObject,"onSuccessCache","onFailCache");       
        }
        else if (null != receiver)
        {
            CacheData cacheData = cacheTable_[param];
            Debug.Log(cacheData.text);
            // A cache hit answers synchronously with the stored text, before CachedGet returns.
            receiver.SendMessage(successMethod, cacheData.text,SendMessageOptions.DontRequireReceiver);            
        }
    }
    /// <summary>
    /// 캐쉬체크 업데이트
    /// </summary>
    private void UpdateCacheList()
    {
        float currentTime = Time.realtimeSinceStartup;

        cacheRemoveList.Clear();

        Dictionary<string, CacheData>.Enumerator it = cacheTable_.GetEnumerator();
        while (it.MoveNext())
        {
            // Because the test is >=, a timeOut of zero expires the entry at the very next check.
            if (currentTime - it.Current.Value.timeStamp >= it.Current.Value.timeOut)
            {
                cacheRemoveList.Add(it.Current.Key);
            }
        }

        for (int index = 0; index < cacheRemoveList.Count;index++ )
        {
            cacheTable_.Remove(cacheRemoveList[index]);
        }
        cacheRemoveList.Clear();
    }
    /// <summary>
    /// 캐쉬 성공
    /// </summary>
    /// <param name="text">Text.</param>
    private void onSuccessCache(string text)
    {
        Debug.Log(text);

        // An empty reply (invalid-key) is passed on but not stored, so the next read asks the server again.
        if (!string.IsNullOrEmpty(text))
        {
            // Stores under the param captured when the miss was sent, overwriting any existing
            // entry with a fresh time stamp and lifetime.
            if (!cacheTable_.ContainsKey(cachePacketData_.url))
            {
                cacheTable_.Add(cachePacketData_.url, new CacheData());
            }

            CacheData cachedData = cacheTable_[cachePacketData_.url];
            cachedData.text = text;
            cachedData.timeStamp = Time.realtimeSinceStartup;
            cachedData.timeOut = cacheTimeout_;
        }

        // Clearing url before forwarding frees the slot, so the receiver can start another
        // CachedGet from inside its handler.
        cachePacketData_.url = null;

        if (null != cachePacketData_.receiver)
        {
            cachePacketData_.receiver.SendMessage(cachePacketData_.successMethod, text,SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// 캐쉬 실패
    /// </summary>
    /// <param name="error">Error.</param>
    private void onFailCache(string error)
    {
        Debug.Log(error);

        // Failures are not cached, so the next CachedGet for the same param asks the server again.
        cachePacketData_.url = null;

        if (null != cachePacketData_.receiver)
        {
            cachePacketData_.receiver.SendMessage(cachePacketData_.failMethod, error,SendMessageOptions.DontRequireReceiver);
        }
    }

     /// <summary>
    /// 문자열 인코딩.
    /// </summary>
    /// <param name="param">파라미터.</param>
    string Encode(string param)
    {
		return CryptUtil.PacketEncode(param);
    }
	
	/// <summary>
	/// Decode the specified param.
	/// </summary>
	string Decode(string param)
	{
		return CryptUtil.PacketDecode(param);
	}
	
	/// <summary>
	/// Get 요청을 재시도 한다.
	/// </summary>
	void RetryGet()
    {
        // Named as the OK callback of the ERROR1 popups. It resends data_ with a fresh budget of
        // MAX_RETRY.
        data_.failed = false;

		data_.retryCount = MAX_RETRY;

        ProgressUI.instance.Show();

        StartCoroutine("GetRoutine", data_);
    }
    
	/// <summary>
	/// 재시도.
	/// </summary>
	/// <param name="data">데이터.</param>
	/// <param name="error">실패 이유.</param>
	void Retry( WWWData data, string error)
	{
		// With retry off, the caller's failMethod gets the error text, or "timeout" when it is
		// empty, and nothing is resent.
		if(data.retry == false)
		{
			if (null != data.receiver)
			{
                if (string.IsNullOrEmpty(error))
                {
                    error = "timeout";
                }

				data.receiver.SendMessage(data.failMethod, error, SendMessageOptions.DontRequireReceiver);
			}
			
			data.Dispose();
			
			return;
		}

		// The failed data is disposed and a clone carries on. Clone copies the request fields and
		// retryCount but not www or the failure flag.
		data.Dispose();

        data_ = (WWWData)data.Clone();

        // Post-decrement: a count of 3 passes and leaves 2, and so on, until a failure at 0 goes
        // to the popup instead. That gives three resends after the first failure.
        if (data_.retryCount-- > 0)
        {
            Debug.Log("WWW Retry (" + data_.retryCount + ")");

            ProgressUI.instance.Show();

            StartCoroutine("GetRoutine", data_);
        }
        else
        {
            // The clone left in data_ is what RetryGet resends if OK is chosen.
            PopupUI.instance.ShowOkCancel(Localization.Localize("ERROR1"), gameObject,"RetryGet", "LoadTitle");
        }
	}
	
	/// <summary>
	/// Get 요청 루틴.
	/// </summary>
	/// <param name="data">데이터.</param>
	IEnumerator GetRoutine(WWWData data)
	{
        ProgressUI.instance.Show();

        HTTP.Request request = null;

        // A form makes the request a POST carrying it; otherwise it is a plain GET to the full
        // URL.
        if (data.form != null)
        {
            request = new HTTP.Request(data.url, data.form);
        }
        else
        {
            request = new HTTP.Request("GET", data.url);
        }

        request.timeout = TIMEOUT;

        yield return request.Send();

        if (request.exception != null)
        {
            data.failed = true;

            Debug.Log(string.Format("WWW Failed : {0}", request.exception));

			ProgressUI.instance.Hide();

            Retry(data, request.exception.ToString());
        }
        else
        {
			ProgressUI.instance.Hide();
			
			// Non-game replies skip decoding, nextkey and error checks, and go to successMethod as
			// unescaped text.
			if(false == data.isGamePacket)
			{
                string text = WWW.UnEscapeURL(request.response.Text);
				Debug.Log(text);
				if (null != data.receiver)
		        {
					data.receiver.SendMessage(data.successMethod, text, SendMessageOptions.DontRequireReceiver);
		        }
			    data.Dispose();
			}
			else
			{
                string text;
			    // Encoded requests get encoded replies, so Decode runs before unescaping.
			    if(false == data.encoded)
			    {
                    text = WWW.UnEscapeURL(request.response.Text);
			    }
			    else
			    {
                    text = WWW.UnEscapeURL(Decode(request.response.Text)); 
			    }
			
                data.Dispose();

                Debug.Log(text);

            				// Session-ending markers are found as plain substrings before any JSON
            				// parsing. Each leads to a popup instead of a reply to the receiver.
            				if (text.Contains("signed-out")) {
					PopupUI.instance.ShowOk (Localization.Localize ("ERROR2"), gameObject, "LoadTitle");
				}
				else if ( text.Contains("session-expired") ) {
					PopupUI.instance.ShowOk (Localization.Localize ("ERROR2"), gameObject, "LoadTitle");
				}
				else if ( text.Contains("pay-token-error") ) {
					PopupUI.instance.ShowOk (Localization.Localize ("ERROR2"), gameObject, "LoadTitle");
				}
				else if ( text.Contains("do-logout") ) {
					PopupUI.instance.ShowOk (Localization.Localize ("ERROR18"), gameObject, "LoadTitle");
                }
                else if (IsError(text))
                {
                    // GetError yields the reply's reason. The branches below handle known reasons
                    // first, then the failMethod names "Retry" and "LoadTitle", and otherwise pass
                    // the reason on to the caller.
                    string reason = GetError(text);

                    if ("invalid-key" == reason)
                    {
                        // Both counters rise before the check, so a third invalid-key in a row
                        // brings nextKeySeqErrCount_ to 3 and ends the session.
                        nextKeyErrCount_++;
                        nextKeySeqErrCount_++;
                        
                        // A request made with allowNextKeyError false ends the session on its
                        // first invalid-key reply, whatever the counts are.
                        if(CheckNextKeyError() == true || false == data.allowNextKeyError)
						{
							PopupUI.instance.ShowOk(Localization.Localize("ERROR56"), gameObject, "LoadTitle");
						}
						else
						{
	                        // The replacement key comes from the errmsg field, not nextkey, and
	                        // the resent request will carry it.
	                        CryptUtil.nextPacketKey = JsonUtil.GetValue(text, "errmsg");

							if (null != data.receiver)
							{
                                // 현재 패킷을 다시 요청한다.      
								data.receiver.SendMessage(data.successMethod, string.Empty, SendMessageOptions.DontRequireReceiver);
							}
						}
                    }
					else if ("empty-response" == reason)
					{
						PopupUI.instance.ShowOk(Localization.Localize("ERROR56"), gameObject, "LoadTitle");
					}
                    else if ("invalid-response" == reason)
                    {
                        data_ = data;

                        PopupUI.instance.ShowOkCancel(Localization.Localize("ERROR1"), gameObject, "RetryGet", "LoadTitle");
                    }
                    else if ("packet-decoding-failed" == reason)
				    {
                        data_ = data;

						PopupUI.instance.ShowOkCancel(Localization.Localize("ERROR1"), gameObject, "RetryGet", "LoadTitle");
					}
					else if("low-version" == reason)
					{
						PopupUI.instance.ShowOk(Localization.Localize("PATCH11"), gameObject, "OpenMarket");
                    }
					else if("token-expired" == reason)
					{
						// Sets cash to -1 and raises UI_UPDATE, then takes the next key from the
						// nextkey field; the caller gets no callback.
						FriendManager.instance.myData.cash = -1;
						
						SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
						
						CryptUtil.nextPacketKey = JsonUtil.GetValue(text, "nextkey");
						PopupUI.instance.ShowOk(Localization.Localize("ERROR21"), null, string.Empty);
							}
					else if("punished" == reason)
					{
						PopupUI.instance.ShowOk(Localization.Localize("ERROR54"), gameObject, "LoadTitle");
						
							}
					else if ("Retry" == data.failMethod)
					{
                        // "Retry" and "LoadTitle" as failMethod are never called on the receiver.
                        // "Retry" chooses a retry popup, and "LoadTitle" a popup showing the error
                        // code.
                        data_ = data;

						PopupUI.instance.ShowOkCancel(Localization.Localize("ERROR1"), gameObject, "RetryGet", "LoadTitle");
                        }
					else if ("LoadTitle" == data.failMethod)
					{
						PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(reason)), gameObject, "LoadTitle");
                    }
                    else
                    {
                        // Any other reason counts as a handled reply: the invalid-key streak ends
                        // and the next key comes from the nextkey field.
                        nextKeySeqErrCount_ = 0;

                        CryptUtil.nextPacketKey = JsonUtil.GetValue(text, "nextkey");

                        if (null != data.receiver)
                        {
							// onLoginFail receives a KeyValuePair of the reason and the full reply
							// text; every other failMethod gets only the reason.
							if(data.failMethod == "onLoginFail")
							{
								data.receiver.SendMessage(data.failMethod, new KeyValuePair<string, string>(reason, text), SendMessageOptions.DontRequireReceiver);
							}
							else
							{
                            	data.receiver.SendMessage(data.failMethod, reason, SendMessageOptions.DontRequireReceiver);
							}
                        }
                    }
                }
                else
                {
                    // A successful game reply also ends the invalid-key streak and supplies the
                    // next key.
                    nextKeySeqErrCount_ = 0;
						
                    CryptUtil.nextPacketKey = JsonUtil.GetValue(text, "nextkey");
						
                    if (null != data.receiver)
                    {
                        data.receiver.SendMessage(data.successMethod, text, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
	}

    /// <summary>
    /// Returns true once five invalid-key replies have arrived since Reset, or three in a row; for
    /// example counts of 4 and 2 give false, while 5 and 1 give true.
    /// </summary>
    bool CheckNextKeyError()
    {
        if (nextKeyErrCount_ >= 5 || nextKeySeqErrCount_ >= 3)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Get 요청 루틴 락킹 없이 진행.
    /// </summary>
    /// <param name="data">데이터.</param>
    IEnumerator GetRoutineWithoutLock(WWWData data)
    {
        // Unlike GetRoutine, this routine never touches ProgressUI, nextkey or the invalid-key
        // counters, and never retries or shows popups.
        HTTP.Request request = null;

        if (data.form != null)
        {
            request = new HTTP.Request(data.url, data.form);
        }
        else
        {
            request = new HTTP.Request("GET", data.url);
        }

        request.timeout = TIMEOUT;

        yield return request.Send();

        // A network failure reaches failMethod with an empty string, and only when both a receiver
        // and a failMethod are set.
        if (request.exception != null)
        {
            if( null != data.receiver && false == string.IsNullOrEmpty(data.failMethod) )
            {
                data.receiver.SendMessage( data.failMethod, string.Empty, SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (false == data.isGamePacket)
        {
            // Non-game replies go out as raw response text, without the unescaping that GetRoutine
            // applies.
            data.receiver.SendMessage(data.successMethod, request.response.Text, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            string text;

            if (false == data.encoded)
            {
                text = WWW.UnEscapeURL(request.response.Text);
            }
            else
            {
                text = WWW.UnEscapeURL(Decode(request.response.Text));
            }

            Debug.Log(text);

            if (null != data.receiver)
            {
                // Game replies are decoded and unescaped as in GetRoutine; an error reply sends
                // only its reason.
                if (false == IsError(text))
                {
                    data.receiver.SendMessage(data.successMethod, text, SendMessageOptions.DontRequireReceiver);
                }
                else if (false == string.IsNullOrEmpty(data.failMethod))
                {
                    data.receiver.SendMessage(data.failMethod, GetError(text), SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// 결과 메시지로부터 오류 메시지를 추출한다.
    /// </summary>
    /// <param name="result">결과 메시지.</param>
    public static string GetError(string result)
    {
        // Null or empty input counts as an error with reason empty-response.
        if (string.IsNullOrEmpty(result))
        {
            return "empty-response";
        }

        int err = 0;
        string reason = null;
        try
        {
            // Reads every token, so if err or reason appears more than once, the last value wins.
            JsonReader reader = new JsonReader(result);
            while (reader.Read())
            {
                if (JsonUtil.IsPropertyName(reader, "err"))
                {
                    err = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "reason"))
                {
                    reason = JsonUtil.GetValue(reader);
                }
            }
            reader = null;
        }
        catch (System.Exception)
        {
            // Text that cannot be parsed is reported as invalid-response, which GetRoutine answers
            // with a retry popup.
            err = -1;
            reason = "invalid-response";
        }
        // A zero err, or no err field at all, means success and yields an empty string. For
        // example {"err":1,"reason":"invalid-key"} gives invalid-key, and {"err":0} gives "". A
        // nonzero err with no reason gives null.
        if (err == 0)
        {
            return (string.Empty);
        }
        else
        {
            return (reason);
        }
    }
	
	/// <summary>
	/// 오류 여부 판단.
	/// </summary>
    /// <param name="result">결과 문자열.</param>
    public static bool IsError(string result)
    {
        // Parses the reply again on each call, and a null from GetError also counts as an error.
        return (GetError(result) != string.Empty);
    }

	/// <summary>
	/// 리셋.
	/// </summary>
	public static void Reset()
	{
		// Clears the cache and both invalid-key counters; the pending cache miss and data_ are
		// left as they are.
		cacheTable_.Clear();
        cacheRemoveList.Clear();

        nextKeyErrCount_    = 0;
        nextKeySeqErrCount_ = 0;
	}
	
	/// <summary>
	/// Post으로 SSL 통신 모듈.
	/// </summary>
    public void PostSSL( string url, WWWForm form, GameObject receiver, string successMethod )
    {
        // Shown once for all attempts, and hidden on success or when retries run out.
        ProgressUI.instance.Show();

        WWWData data = new WWWData();

        data.url = url;

        data.form = form;
        data.receiver = receiver;
        data.successMethod = successMethod;
        data.failed = false;
		data.retryCount = MAX_RETRY;
        data.retry = true;
		data.allowNextKeyError = false;

        Debug.Log("[HTTPS] " + url);

        StartCoroutine("PostSSL_Routine", data);
    }
	
	/// <summary>
	/// Post SSL 재시도.
	/// </summary>
    void Retry_PostSSL()
    {
        ProgressUI.instance.Show();

        // Gives a fresh budget to the resend of the request whose retries ran out.
        data_.retryCount = MAX_RETRY;

        Debug.Log("Retry_PostSSL [HTTPS] " + data_.url);

        StartCoroutine("PostSSL_Routine", data_);
    }

    void CheckRetry_PostSSL( WWWData data )
    {
        // Post-decrement again: counts 3, 2 and 1 resend at once, so after the fourth failure the
        // popup offers Retry_PostSSL or LoadTitle.
        if (data.retryCount-- <= 0)
        {
			ProgressUI.instance.Hide();
			
            data_ = data;

            PopupUI.instance.ShowOkCancel(Localization.Localize("ERROR1"), gameObject, "Retry_PostSSL", "LoadTitle");
        }
        else
        {
            Debug.Log("CheckRetry_PostSSL [HTTPS] " + data.url);

            StartCoroutine("PostSSL_Routine", data);
        }
    }
	
	/// <summary>
	/// Post SSL 루틴.
	/// </summary>
	/// <param name="data">데이터.</param>
    IEnumerator PostSSL_Routine( WWWData data )
    {
        HTTP.Request request = new HTTP.Request( data.url, data.form );

        // POST with a 30-second timeout. Unlike GetRoutine, a failure here always retries, and the
        // reply text is neither unescaped nor checked for errors.
        request.timeout = 30f;

        yield return request.Send();

        if (request.exception != null)
        {
            Debug.LogError(request.exception);

            CheckRetry_PostSSL( data );
        }
        else
        {
            ProgressUI.instance.Hide();

            string text = request.response.Text;

            Debug.Log(text);

            // Sent without DontRequireReceiver, so Unity reports an error if the receiver has no
            // such method.
            data.receiver.SendMessage(data.successMethod, text);
        }
    }
	
	// Properties.
	public static WWWUtil instance
	{
		get {
			// Lazily finds an existing WWWUtil in the scene, or else creates a GameObject named
			// WWWUtil to hold one.
			if (null == instance_)
			{
				instance_ = FindObjectOfType(typeof(WWWUtil)) as WWWUtil;
				if (null == instance_) {
					instance_ = new GameObject("WWWUtil").AddComponent<WWWUtil>();
				}
			}
			return instance_;
		}
	}
}
