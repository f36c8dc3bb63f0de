/*
 * Sends requests to a backend picked from Default.Domains and turns the replies into typed
 * objects. The string Post first picks a reachable domain with ScreenDomain and caches it;
 * PostData then RSA-encrypts the body. Replies from both Post overloads go through
 * ParseWebReturnValue, which decrypts, deserializes and forwards any WebMessageBox payload through
 * the MvvmLight Messenger.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace bramerio {
	/// <summary>
	/// 向后台发送请求、并返回数据
	/// </summary>
	class PostHelper {

		/// <summary>
		/// Base address shared by all string posts; empty means no domain has been picked yet or
		/// the last post failed.
		/// </summary>
		private static string usedomain = string.Empty;
		/// <summary>
		/// Http方式向后台发送请求
		/// </summary>
		/// <typeparam name="T">返回类型</typeparam>
		/// <param name="url">地址</param>
		/// <param name="postData">请求</param>
		/// <returns>Http响应</returns>
		public static T Post<T>(string url, string postData) {
			if (string.IsNullOrWhiteSpace(usedomain)) {
				usedomain = ScreenDomain(15000);
				// ScreenDomain returns empty only when every probe timed out, and in that case the
				// first listed domain is used.
				if(string.IsNullOrWhiteSpace(usedomain)){
	                //域名筛选出错后，采用默认域名
	                usedomain = Default.Domains[0];
				}
				// Default.Domain is set as well, because the byte-array Post overload builds its
				// address from it rather than from usedomain.
				Default.Domain = usedomain;
			}
			try {
				return PostData<T>(usedomain + url, postData);	
			}catch (Exception ex) {
				// Clearing the cache makes the next call screen the domains again before the
				// exception is rethrown.
				usedomain = string.Empty;
				throw ex;
			}

        }

		private static T PostData<T>(string url, string postData) {
			LOG.DEBUG("Post URL: " + url);
			LOG.DEBUG("Post DATA: " + (postData == null ? 0 : postData.Length) + " chars");
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url ?? "");
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			// The whole body is RSA-encrypted, URL-encoded and sent as the single UTF-8 form field
			// mipcorp.
			byte[] data = Encoding.UTF8.GetBytes("mipcorp=" + HttpUtility.UrlEncode(RSAService.RSAEncrypt(postData)));
			request.ContentLength = data.Length;
			request.AllowAutoRedirect = false;
			request.KeepAlive = false;
			request.ServicePoint.Expect100Continue = false;
			request.Timeout = 60 * 1000;
			request.Proxy = null;
			using Stream stream = request.GetRequestStream();
			stream.Write(data, 0, data.Length);
			stream.Close();
			using HttpWebResponse response = (HttpWebResponse)request.GetResponse();
			string result = (new StreamReader(response.GetResponseStream())).ReadToEnd();
			response.Close();
			request.Abort();
			return ParseWebReturnValue<T>(result);
		}

		/// <summary>
		/// Http方式 验证二维码用的
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="url"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		public static T Post<T>(string url, byte[] data) {
			// Unlike the string overload, this one reads Default.Domain directly, sends raw PNG
			// bytes without encryption and never clears the cached domain.
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(Default.Domain + url);
			request.Method = "POST";
			request.ContentType = "image/png";
			request.ContentLength = data.Length;
			request.AllowAutoRedirect = false;
			request.KeepAlive = true;
			request.ServicePoint.Expect100Continue = false;
			request.Timeout = 60 * 1000;
			request.Proxy = null;
			using Stream stream = request.GetRequestStream();
			stream.Write(data, 0, data.Length);
			stream.Close();
			using HttpWebResponse rsp = (HttpWebResponse)request.GetResponse();
			string result = (new StreamReader(rsp.GetResponseStream())).ReadToEnd();
			rsp.Close();
			return ParseWebReturnValue<T>(result);
		}

		/// <summary>
		/// 解析服务器返回的Json对象
		/// </summary>
		public static T ParseWebReturnValue<T>(string value) {
			if (string.IsNullOrWhiteSpace(value)) {
				throw new Exception("服务器返回无效的值");
			}
			try {
				value = RSAService.RSADecrypt(value);
			}
			catch {
				throw new Exception("RSA解密异常");
			}
			LOG.DEBUG("Post Response: " + value);
			var result = default(T);
			try {
				result = JsonConvert.DeserializeObject<T>(value);
			}catch {
				throw new Exception("服务器返回无效的值");
			}
			try {
				// This step is best effort: a missing WebMessageBox property makes the indexer
				// return null, ToString then throws, and the empty catch swallows it, so the
				// result is still returned.
				var NOTICE = JObject.Parse(value)["WebMessageBox"].ToString();
				WebNotice notice = JsonConvert.DeserializeObject<WebNotice>(NOTICE);
				// A notice is broadcast on the WebMessageBox token only when it has at least one
				// button.
				if (notice != null && notice.WebMessageBox != null && notice.WebMessageBox.Buttons != null && notice.WebMessageBox.Buttons.Count >= 1) {
					Messenger.Default.Send<object>(notice.WebMessageBox, MessengerToken.WebMessageBox);
				}
			}
			catch {
			}
			return result;
		}

		public static string ScreenDomain(int timeoutMillisecond) {
			//筛选前清空
			var domain = string.Empty;
			// Each domain is probed on its own task; the first that serves a non-empty test.html
			// wins, and the lock stops later successes from overwriting it.
			var lockHelper = new object();
			//获取访问超时
			var count = 0;
			//获取筛选对象
			foreach (var doamain in Default.Domains) {
				Task.Factory.StartNew(delegate(object obj) {
					try {
						if (!string.IsNullOrEmpty(HttpGet(obj + "test.html", timeoutMillisecond)) && string.IsNullOrEmpty(domain)) {
							lock (lockHelper) {
								if (string.IsNullOrEmpty(domain)) {
									domain = (string)obj;
									LOG.DEBUG(string.Format("请求域名{0}成功!", obj));
								}
							}
						}
					} catch (Exception ex) {
						// Only timeouts are counted; a count equal to the number of domains means
						// every probe timed out.
						if(ex.GetType() == typeof(WebException) && ((WebException)ex).Status == WebExceptionStatus.Timeout){
							System.Threading.Interlocked.Increment(ref count);
						}
						LOG.DEBUG(string.Format("请求域名{0}异常{1}", obj, ex.Message));
					}
				}, doamain);
			}
			// The loop polls once a second, so a winner is seen up to a second late and the wait
			// lasts at most about timeoutMillisecond.
			for (var i = 0; i < timeoutMillisecond; i += 1000) {
				if (!string.IsNullOrWhiteSpace(domain)) {
					break;
				}
				System.Threading.Thread.Sleep(1000);
			}
			// Empty is returned only when all probes timed out. With three domains, two timeouts
			// and one refused connection, count is 2, so Domains[0] is returned.
			if (string.IsNullOrWhiteSpace(domain) && count == Default.Domains.Length) {
				LOG.DEBUG(string.Format("域名筛选超时了,超时时间{0}毫秒", timeoutMillisecond));
			} else if (string.IsNullOrWhiteSpace(domain)) {
				LOG.DEBUG("当前使用默认域名..." + Default.Domains[0]);
				domain = Default.Domains[0];
			} else {
				LOG.DEBUG("当前使用域名..." + domain);
			}
			return domain;
		}

		/// <summary>
		/// HTTP GET方式请求数据.
		/// </summary>
		/// <param name="Url">URL.</param>
		/// <returns></returns>
		public static string HttpGet(string Url, int timeout) {
			try {
				string str = string.Empty;
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
				request.Method = "GET";
				request.ContentType = "application/x-www-form-urlencoded";
				// A slow host throws WebException with status Timeout, which ScreenDomain counts.
				request.Timeout = timeout;
				using WebResponse response = request.GetResponse();
				Stream s = response.GetResponseStream();
				StreamReader sr = new StreamReader(s);
				str = sr.ReadToEnd();
				sr.Close();
				s.Close();
				return str;
			} catch (Exception ex) {
				throw ex;
			}
		}
	}
}
