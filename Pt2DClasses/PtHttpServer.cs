//-----------------------------------------------------------------------------
//
//  PtHttpServer.cs
//
//
//			HttpInterface
//		250722	integrated to pt2Dcheck
//
//-----------------------------------------------------------------------------

using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Security;

namespace Pt2DClasses
{
    /// <summary>
    /// Serves a small HTTP interface: a help page, index.html and worker.js read from the home
    /// directory, the latest JPEG, PNG resources, and query commands. Commands are forwarded
    /// through the HttpAction event, and long polls wait for the next results published by
    /// SetCurrentResults.
    /// </summary>
    class PtHttpServer : IDisposable
    {
		/// <summary>
		/// Stays null when HttpListener is not supported; no request is then served, and Dispose
		/// checks for null.
		/// </summary>
		private HttpListener _listener = null;
		private bool disposed = false;

		/// <summary>
		/// Guards resultImage and resultEvent, and is also held around every OnHttpAction call in
		/// GetContextCallback. As a result, SetCurrentResults blocks while an action handler runs,
		/// and the reverse.
		/// </summary>
		private object syncObjekt = new object();
		
		/// <summary>
		/// Holds the JPEG bytes of the latest picture. It starts as a blank 100x100 image from the
		/// constructor, and SetCurrentResults replaces the stream rather than rewriting it.
		/// </summary>
		private MemoryStream resultImage = new MemoryStream();

		/// <summary>
		/// The serializers are built once and reused for every request: aFormatter writes result
		/// lists, oFormatter writes action results.
		/// </summary>
		private XmlSerializer aFormatter = new XmlSerializer(typeof(HttpResultArgs));
		private XmlSerializer oFormatter = new XmlSerializer(typeof(HttpActionResult));

		private HttpResultArgs resultEvent = new HttpResultArgs();

		/// <summary>
		/// Returned when a long poll times out. It is never filled, so the XML or JSON carries only
		/// the default field values of HttpResultArgs.
		/// </summary>
		private HttpResultArgs emptyResultList = new HttpResultArgs();

		/// <summary>
		/// A manual-reset event created non-signalled. SetCurrentResults sets it and a woken
		/// long-poll reader resets it. Until that reset, every poll that waits on it returns at
		/// once.
		/// </summary>
		private SyncObjectEvent syncEvent = new SyncObjectEvent(true);

		/// <summary>
		/// Base directory for index.html, worker.js and /Resources files, read again on each
		/// request; it stays empty until SetServerHomeDir is called.
		/// </summary>
		private string serverHomeDir = "";

		//-------------------------------------------------------------------------
		//-------------------------------------------------------------------------
		public PtHttpServer(string portUsed)
		{
				// If HttpListener is not supported, no listener is created and the object does
				// nothing.
				if (HttpListener.IsSupported)
				{
						this._listener = new HttpListener();
						_listener.Prefixes.Clear();
						// portUsed is used directly as the listener prefix; HttpListener rejects a
						// prefix that does not end in '/'.
						_listener.Prefixes.Add(portUsed);
						_listener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
						_listener.UnsafeConnectionNtlmAuthentication = true;
						_listener.IgnoreWriteExceptions = true;

						try
						{
								// Only one accept is started here; each GetContextCallback starts
								// the next one, which keeps the chain going.
								_listener.Start();
								_listener.BeginGetContext(new AsyncCallback(this.GetContextCallback), null);
						}
						catch (HttpListenerException httpex)
						{
							 // If Start fails, BeginGetContext is never called, so no request is
							 // ever served, but the placeholder image below is still created.
							 System.Windows.Forms.MessageBox.Show(httpex.Message);
						}
						// Gives /resultImage a valid JPEG to send before the first
						// SetCurrentResults call.
						Bitmap b = new Bitmap(100,100);
						b.Save(resultImage, System.Drawing.Imaging.ImageFormat.Jpeg);
				}
		}
		//-------------------------------------------------------------------------
		//-------------------------------------------------------------------------
		public void Dispose()
		{
				// Stopping the listener makes the pending accept complete, and GetContextCallback
				// then handles the resulting exception.
				Dispose(true);
				GC.SuppressFinalize(this);
		}
		//-------------------------------------------------------------------------
		//-------------------------------------------------------------------------
		private void Dispose(bool disposing)
		{
				// Makes repeated Dispose calls do nothing.
				if (!this.disposed)
				{
						// On the finalizer path the listener is left alone, because a managed
						// object may already have been finalized.
						if (disposing)
						{
								if (_listener != null)
								{
										_listener.Stop();
								}
						}
						disposed = true;
				}
		}
		//-------------------------------------------------------------------------
		//-------------------------------------------------------------------------
		~PtHttpServer()
		{
				Dispose(false);
		}
		//-------------------------------------------------------------------------
		//-------------------------------------------------------------------------
		public void SetServerHomeDir(string dir)
		{
				// No check is made; the value is read on each request, so it can be changed while
				// the server runs.
				serverHomeDir = dir;
		}
		//-------------------------------------------------------------------------
		//-------------------------------------------------------------------------
		public void SetCurrentResults(ResultEventArgs results, Bitmap currentPicture)
		{
				int i = 0;
				// Keeps the text after the last backslash as ppName, for example
				// "C:\progs\check.pp" becomes "check.pp". A name with no backslash is kept whole.
				string[] ppname = results.PP_Name.Split('\\');
				lock (syncObjekt)
				{
						resultImage = new MemoryStream();
						// A new object each time: a reader keeps the complete one it took.
						resultEvent = new HttpResultArgs();
						
						// JPEG encoding runs under the lock, so /resultImage requests and actions
						// wait until it is done.
						currentPicture.Save(resultImage, System.Drawing.Imaging.ImageFormat.Jpeg);
					
						if (ppname.Count() > 0) resultEvent.ppName = ppname[ppname.Count() - 1];

						resultEvent.result = results.Result;
						
						// Each ResultInfo is copied field by field into a new ResultItem.
						// GetParam(0) to GetParam(3) map to param1 to param4.
						resultEvent.resultList = new ResultItem[results.ResultItems.Count];
						for (i = 0; i < results.ResultItems.Count; i++)
						{
								ResultInfo info = results.ResultItems[i];						
								ResultItem item = new ResultItem();
								item.name = info.Name;
								item.text = info.Text;
								item.comment = info.Comment;
								item.attr = info.Attr;

								item.param1 = info.GetParam(0);
								item.param2 = info.GetParam(1);
								item.param3 = info.GetParam(2);
								item.param4 = info.GetParam(3);
								item.userval1 = info.UserVal1;
								item.userval2 = info.UserVal2;
	
								resultEvent.resultList[i] = item;
						}
				}
				// The signal is raised after the lock is released, so a woken long poll can take
				// the lock at once.
				syncEvent.RiseEvent();
		}

		/// <summary>
		/// Writes "key":"value". Only backslash and double quote in the value are escaped, a null
		/// value becomes an empty string, and the key is written as given. For example, the value
		/// a"b becomes "a\"b". Callers add the commas between pairs.
		/// </summary>
		void AddKeyValuePair(StringBuilder sb, string key, string value)
		{
					string escaped = (value ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"");
					sb.Append("\"" + key + "\":\"" + escaped + "\"");
		}

		//-------------------------------------------------------------------------
		//-------------------------------------------------------------------------
		public void GetContextCallback(IAsyncResult result)
		{

				// The defaults apply to any key the query leaves out: XML output, a 4000 ms poll
				// and no action.
				HttpResultArgs resultList = null;

				bool needResults = false;
				int outputFormat = 0; // default xml
				int intervall = 4000;
				HttpActionType actionType = HttpActionType.Action_None;
				string name = "";
				double value = 0;
				string text = "";
				HttpVarType varType = HttpVarType.VarType_Empty;
				HttpRunMode runMode = HttpRunMode.RunMode_Setup;

				try { 
				// The next request is accepted at once, so a long poll or a failure here does not
				// hold up the others.
				_listener.BeginGetContext(new AsyncCallback(this.GetContextCallback), null);
				// Pairs with the BeginGetContext that scheduled this callback. If it throws, the
				// outer catch handles it.
				HttpListenerContext context = _listener.EndGetContext(result);							
				// The blocks below are independent ifs, not else-ifs; each one whose condition
				// holds writes to the response. Every path block needs an empty query, so query
				// requests skip all of them.
				HttpListenerRequest request = context.Request;
				HttpListenerResponse response = context.Response;
				
				StringBuilder sb = new StringBuilder();
				
				// help
				if (request.Url.LocalPath.CompareTo(@"/help.html") == 0 && request.QueryString.Count == 0)
				{
						sb.Append("<html>");
						sb.Append("<head>");
						sb.Append("<title>pt2Dcheck</title>");
						sb.Append("<style type=\"text/css\">");
						sb.Append("h1 { font-family: verdana; font-size: 24pt }");
						sb.Append("td { font-family: verdana; font-size: 12pt }");
						sb.Append("th { font-family: verdana; font-size: 12pt }");
						sb.Append("body { background-color: powderblue }");
						sb.Append("</style>");
						sb.Append("</head>");
						sb.Append("<body>");
						sb.Append("<h1>Http interface pt2Dcheck</h1>");
						sb.Append("<hr />");
						sb.Append("<table cols=\"3\" border=\"1\" cellspacing=\"0\" cellpadding=\"8\" rules=\"all\">");
						sb.Append("<th align=\"left\">request/key</th>");
						sb.Append("<th align=\"left\">value</th>");
						sb.Append("<th align=\"left\">description</th>");
						sb.Append("<tr><td>help.html</td><td>none</td><td>this decription</td></tr>");
						sb.Append("<tr><td>resultImage.jpg</td><td>none</td><td>retrieve current evaluated camera image</td></tr>");
						sb.Append("<tr><td>?get</td><td>resultItems</td><td>retrieve current results, for format see '?format'</td></tr>");
						sb.Append("<tr><td>?format</td><td>xml | json</td><td>data format for response</td></tr>");
						sb.Append("<tr><td>?intervall</td><td>value in ms</td><td>intervall time for long poll ( default = 4000 )</td></tr>");
					sb.Append("<tr><td>?action</td><td>grab</td><td>grab new image and evaluate it, if ready the result are returned like '?get'</td></tr>");
					sb.Append("<tr><td>?runMode</td><td>setup | measure | live</td><td>set program in given mode</td></tr>");
						sb.Append("<tr><td>?variable</td><td>set | get</td><td>set or get content of a variable (see name and type)</td></tr>");
						sb.Append("<tr><td>?type</td><td>asValue | asString</td><td>depends on type of variable in program</td></tr>");
						sb.Append("<tr><td>?name</td><td>(String)</td><td>name of the variable</td></tr>");
						sb.Append("<tr><td>?value</td><td>(String)</td><td>value to set</td></tr>");
						sb.Append("<tr><td>?text</td><td>(String)</td><td>text to set</td></tr>");
						sb.Append("<tr><td>?evaluate</td><td>(String)</td><td>an expression, which is parsed and executed by the program</td></tr>");
						sb.Append("</table>");
						sb.Append("</body>");
						sb.Append("</html>");

						// ContentLength64 is set before writing. The using block closes the output
						// stream, and an InvalidOperationException from the response is ignored.
						try
						{
								byte[] buffer = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
								response.ContentLength64 = buffer.Length;
								response.ContentType = "text/html";
								response.ContentEncoding = Encoding.UTF8;
								using (System.IO.Stream output = response.OutputStream)
								{
										output.Write(buffer, 0, buffer.Length);
								}
								response.OutputStream.Flush();
						}
						catch (InvalidOperationException ex1) { }
				}

				if (request.Url.LocalPath.Contains("/index.html") && request.QueryString.Count == 0)
				{
						string index = "";
						try
						{
								// The file is read again on every request with no caching. Missing
								// files raise IOException subtypes, so their message is sent as
								// the page body.
								StreamReader sr = new StreamReader(Path.Combine(serverHomeDir, "index.html"), Encoding.UTF8);
								index = sr.ReadToEnd();
								sr.Close();
						}
						catch (IOException ex) { index = ex.Message; }

						try
						{
								byte[] buffer = System.Text.Encoding.UTF8.GetBytes( index );
								response.ContentLength64 = buffer.Length;
								response.ContentType = "text/html";
								response.ContentEncoding = Encoding.UTF8;
								response.AddHeader("Cache-Control", "no-cache");
								using (System.IO.Stream output = response.OutputStream)
								{
										output.Write(buffer, 0, buffer.Length);
								}
								response.OutputStream.Flush();
						}
						catch (InvalidOperationException ex1) { }
				}

				if (request.Url.LocalPath.Contains("/worker.js") && request.QueryString.Count == 0)
				{
						string worker = "";
						try
						{
								// Handled the same way as index.html, but sent as text/javascript.
								StreamReader sr = new StreamReader(Path.Combine(serverHomeDir, "worker.js"), Encoding.UTF8);
								worker = sr.ReadToEnd();
								sr.Close();
						}
						catch (IOException ex) { worker = ex.Message; ; }

						try
						{
								byte[] buffer = System.Text.Encoding.UTF8.GetBytes(worker);
								response.ContentLength64 = buffer.Length;
								response.ContentType = "text/javascript";
								response.ContentEncoding = Encoding.UTF8;
								response.AddHeader("Cache-Control", "no-cache");
								using (System.IO.Stream output = response.OutputStream)
								{
										output.Write(buffer, 0, buffer.Length);
								}
								response.OutputStream.Flush();
						}
						catch (InvalidOperationException ex1) { }
				}

				// picture
				if (request.Url.LocalPath.Contains("/resultImage") && request.QueryString.Count == 0)
				{				
						// The lock is held while writing to the client, so SetCurrentResults waits
						// for a slow download. GetBuffer may be longer than the data, so Length
						// bounds the write.
						lock (syncObjekt)
						{
							if (resultImage != null)
							{
										response.ContentType = "image/jpeg";
										response.AddHeader("Cache-Control", "no-cache");
										response.ContentLength64 = resultImage.Length;
										response.OutputStream.Write(resultImage.GetBuffer(), 0, (int)resultImage.Length);
										response.OutputStream.Flush();
										response.OutputStream.Close();
							}
						}
				}
				
				// load image resource
				if (request.Url.LocalPath.Contains("/Resources") && request.QueryString.Count == 0)
				{
						Bitmap b = null;
						try {
								// Builds the file path by concatenation after turning '/' into the
								// separator. With home "C:\web", "/Resources/logo.png" becomes
								// "C:\web\Resources\logo.png". Any image GDI+ can load is
								// re-encoded as PNG.
								b = new Bitmap(serverHomeDir +  request.Url.LocalPath.Replace('/', Path.DirectorySeparatorChar));
						}
						catch (Exception ep) { b = new Bitmap(10, 10); }
						if (b != null)
						{
								MemoryStream pictureStream = new MemoryStream();
								b.Save(pictureStream, System.Drawing.Imaging.ImageFormat.Png);
								b.Dispose();

								try
								{
										response.ContentType = "image/png";			
										response.ContentLength64 = pictureStream.Length;
										response.OutputStream.Write(pictureStream.GetBuffer(), 0, (int)pictureStream.Length);
										response.OutputStream.Flush();
										response.OutputStream.Close();
								}
								catch (InvalidOperationException ex1) { }
						}
				}
				
				// evaluate request
				if (request.QueryString.Count > 0)
				{
					// Keys are compared case-sensitively, unknown keys or values are ignored, and
					// a later key overrides an earlier one. A query part without '=' gives a null
					// key, which is skipped. A repeated key yields comma-joined values, so
					// "format=json&format=xml" gives "json,xml", matches neither, and XML stays.
					foreach (string key in request.QueryString.Keys)
					{
							if (key != null)
							{
									if (key.CompareTo("get") == 0 && request.QueryString[key].CompareTo("resultItems") == 0)
									{
											needResults = true;
									}

									if (key.CompareTo("format") == 0 && request.QueryString[key].CompareTo("xml") == 0)
									{
											outputFormat = 0;
									}

									if (key.CompareTo("format") == 0 && request.QueryString[key].CompareTo("json") == 0)
									{
											outputFormat = 1;
									}

									// grab also sets needResults, so the reply is the next result
									// list, not the action result.
									if (key.CompareTo("action") == 0 && request.QueryString[key].CompareTo("grab") == 0)
									{
											needResults = true;
											actionType = HttpActionType.Action_SingleMeasurement;
									}

									// If both action and runMode appear, whichever comes later in
									// the query sets actionType.
									if (key.CompareTo("runMode") == 0 && request.QueryString[key].CompareTo("setup") == 0)
									{
											runMode = HttpRunMode.RunMode_Setup;
											actionType = HttpActionType.Action_SetRunMode;
									}

									if (key.CompareTo("runMode") == 0 && request.QueryString[key].CompareTo("measure") == 0)
									{
											runMode = HttpRunMode.RunMode_Measure;
											actionType = HttpActionType.Action_SetRunMode;
									}

									if (key.CompareTo("runMode") == 0 && request.QueryString[key].CompareTo("live") == 0)
									{
											runMode = HttpRunMode.RunMode_Live;
											actionType = HttpActionType.Action_SetRunMode;
									}

									if (key.CompareTo("variable") == 0 && request.QueryString[key].CompareTo("set") == 0)
									{
											actionType = HttpActionType.Action_SetVariable;
									}

									if (key.CompareTo("variable") == 0 && request.QueryString[key].CompareTo("get") == 0)
									{
											actionType = HttpActionType.Action_GetVariable;
									}							

									if (key.CompareTo("type") == 0 && request.QueryString[key].CompareTo("asValue") == 0)
									{
											varType = HttpVarType.VarType_Value;
									}

									if (key.CompareTo("type") == 0 && request.QueryString[key].CompareTo("asString") == 0)
									{
											varType = HttpVarType.VarType_String;
									}

									// An evaluate expression also sets text and varType; a text
									// key placed after it overwrites the expression.
									if (key.CompareTo("evaluate") == 0 && request.QueryString[key].Length > 0)
									{
											actionType = HttpActionType.Action_EvalExpression;
											text = request.QueryString[key];
											varType = HttpVarType.VarType_String;
									}

									if (key.CompareTo("intervall") == 0 && request.QueryString[key].Length > 0)
									{
											try
											{
													// A negative or unparsable value becomes 5000, not
													// the 4000 default. For example, "abc" gives 5000,
													// while 0 makes the poll return without waiting.
													intervall = Int32.Parse(request.QueryString[key]);
													if (intervall < 0) intervall = 5000;
											}
											catch (Exception ep)
											{
													intervall = 5000;
											}
									}

									if (key.CompareTo("name") == 0 && request.QueryString[key].Length > 0)
									{
										name = request.QueryString[key];
									}

								if (key.CompareTo("text") == 0 && request.QueryString[key].Length > 0)
								{
									text = request.QueryString[key];
								}
								
								if (key.CompareTo("value") == 0 && request.QueryString[key].Length > 0)
								{
										try
										{
											// Parsing uses the invariant culture, so "1.5" gives
											// 1.5. The comma is read as a group separator, so
											// "1,5" gives 15, and an unparsable value gives 0.
											value = Double.Parse(request.QueryString[key], System.Globalization.CultureInfo.InvariantCulture);
										}
										catch(Exception ep)
										{
											value = 0;
										}
								}
							}
					}
				}
				
				// Stays as a false result if no handler is attached, or if SetVariable arrives
				// without type=asValue or asString, since then neither call is made.
				HttpActionResult actionResult = new HttpActionResult(false);

				// Every handler call is made under syncObjekt, which serializes actions with
				// result publication and image reads.
				switch(actionType)
				{
					case HttpActionType.Action_SingleMeasurement:
							lock (syncObjekt)
							{
									actionResult = OnHttpAction(new HttpActionArgs(actionType));
							}
							break;
					case HttpActionType.Action_SetRunMode:
							lock (syncObjekt)
							{
									actionResult = OnHttpAction(new HttpActionArgs(actionType, runMode));
							}
							break;
					case HttpActionType.Action_SetVariable:
							lock (syncObjekt)
							{
									// A SetVariable needs a type key; asValue passes the parsed
									// number, and asString passes text.
									if (varType == HttpVarType.VarType_Value)
										actionResult = OnHttpAction(new HttpActionArgs(actionType, name,value));
									if(varType == HttpVarType.VarType_String)
										actionResult = OnHttpAction(new HttpActionArgs(actionType, name, text));
							}
							break;
					case HttpActionType.Action_GetVariable:
							lock (syncObjekt)
							{
									actionResult = OnHttpAction(new HttpActionArgs(actionType,name,varType));
							}
							break;
					case HttpActionType.Action_EvalExpression:
							lock (syncObjekt)
							{
									actionResult = OnHttpAction(new HttpActionArgs(actionType, text));
							}
							break;
					case HttpActionType.Action_None:
							break;
				}
				
				// no wait results send actionResult, also the error of a failed action
				if (actionType != HttpActionType.Action_None && needResults == false)
				{
					if (outputFormat == 0)
					{

						// send response actionResult (xml)
						try
						{
							MemoryStream outResultItems = new MemoryStream();
							oFormatter.Serialize(outResultItems, actionResult);
							response.ContentLength64 = outResultItems.Length;
							response.AddHeader("Cache-Control", "no-cache");
							response.ContentType = "text/xml";
							response.ContentEncoding = Encoding.UTF8;

							using (System.IO.Stream output = response.OutputStream)
							{
								output.Write(outResultItems.GetBuffer(), 0, (int)outResultItems.Length);
							}
							response.OutputStream.Flush();
						}
						catch (InvalidOperationException ex1) { }
						}
						else
						{
							//json output HttpActionResult
							sb.Clear();
							// Produces a shape such as
							// {"error":"...","type":"asValue","value":"1.5"}, with every value
							// written as a JSON string.
							sb.Append("{");
							AddKeyValuePair(sb, "error", actionResult.Error.ToString());
							sb.Append(",");
							switch (actionResult.Type)
							{
								case HttpVarType.VarType_Empty:
									AddKeyValuePair(sb, "type", "empty");
									break;
								case HttpVarType.VarType_Value:
									AddKeyValuePair(sb, "type", "asValue");
									sb.Append(",");
									// The invariant culture keeps the decimal point as '.'
									// whatever the machine locale.
									AddKeyValuePair(sb, "value", actionResult.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
									break;
								case HttpVarType.VarType_String:
									AddKeyValuePair(sb, "type", "asString");
									sb.Append(",");
									AddKeyValuePair(sb, "text", actionResult.Text);
									break;
							}
							sb.Append("}");
							try
							{
								byte[] buffer = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
								response.ContentLength64 = buffer.Length;
								response.AddHeader("Cache-Control", "no-cache");
								response.ContentType = "text/json";
								response.ContentEncoding = Encoding.UTF8;
								
								using (System.IO.Stream output = response.OutputStream)
								{
									output.Write(buffer, 0, buffer.Length);
								}
								response.OutputStream.Flush();
							}
							catch (InvalidOperationException ex1) { } 
							}
					}

					if (needResults)
					{
					// Waits up to intervall ms for SetCurrentResults. The reset makes the next
					// poll wait for fresh results; polls already waiting before the reset also
					// wake and share these results.
					if (syncEvent.WaitForEvent(intervall))
					{
						syncEvent.ResetEvent();
						// Only the reference is taken under the lock; serializing happens
						// afterwards without holding it.
						lock (syncObjekt) resultList = resultEvent;
					}
					else
					{
						// On timeout, the empty object is sent with an ordinary response rather
						// than an error status.
						resultList = emptyResultList;
					}

					if (outputFormat == 0)
					{

						// send response (xml)
						try
						{
							MemoryStream outResultItems = new MemoryStream();
							aFormatter.Serialize(outResultItems, resultList);
							response.ContentLength64 = outResultItems.Length;
							response.AddHeader("Cache-Control", "no-cache");
							response.ContentType = "text/xml";
							response.ContentEncoding = Encoding.UTF8;

							using (System.IO.Stream output = response.OutputStream)
							{
								output.Write(outResultItems.GetBuffer(), 0, (int)outResultItems.Length);
							}
							response.OutputStream.Flush();
						}
						catch (InvalidOperationException ex1) { }
					}
					else
					{
						//json output
						sb.Clear();
						sb.Append("{");
						AddKeyValuePair(sb, "result", resultList.result.ToString());
						sb.Append(",");
						AddKeyValuePair(sb, "ppName", resultList.ppName);
						sb.Append(",");
						sb.Append("\"resultList\":[");
						// If the list is null, an empty array is written.
						if (resultList.resultList != null)
						{
							for (int i = 0; i < resultList.resultList.Count(); i++)
							{
								ResultItem item = resultList.resultList[i];
								if (i > 0) sb.Append(",");
								sb.Append("{");
								AddKeyValuePair(sb, "name", item.name);
								sb.Append(",");
								AddKeyValuePair(sb, "text", item.text);
								sb.Append(",");
								AddKeyValuePair(sb, "comment", item.comment);
								sb.Append(",");
								// param1 to param4 and attr are formatted with the parameterless
								// ToString, while userval1 and userval2 use the invariant culture.
								AddKeyValuePair(sb, "param1", item.param1.ToString());
								sb.Append(",");
								AddKeyValuePair(sb, "param2", item.param2.ToString());
								sb.Append(",");
								AddKeyValuePair(sb, "param3", item.param3.ToString());
								sb.Append(",");
								AddKeyValuePair(sb, "param4", item.param4.ToString());
								sb.Append(",");
								AddKeyValuePair(sb, "attr", item.attr.ToString());
								sb.Append(",");
								AddKeyValuePair(sb, "userval1", item.userval1.ToString(System.Globalization.CultureInfo.InvariantCulture));
								sb.Append(",");
								AddKeyValuePair(sb, "userval2", item.userval2.ToString(System.Globalization.CultureInfo.InvariantCulture));
								sb.Append("}");
							}
						}
						sb.Append("]");
						sb.Append("}");
						try
						{
							byte[] buffer = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
							response.ContentLength64 = buffer.Length;
							response.AddHeader("Cache-Control", "no-cache");
							response.ContentType = "text/json";
							response.ContentEncoding = Encoding.UTF8;
							using (System.IO.Stream output = response.OutputStream)
							{
								output.Write(buffer, 0, buffer.Length);
							}
							response.OutputStream.Flush();
						}
						catch (InvalidOperationException ex1) { }
					}
					
				}
			}
			catch (Exception ex) 
			{
				// Stopping the listener ends the pending request with an exception; that is no error.
				if (_listener.IsListening)
					System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// The handler's return value becomes the action result. With several subscribers, the
		/// delegate call returns the result of the last one.
		/// </summary>
		public event HttpActionEventHandler HttpAction;
		
		/// <summary>
		/// With no subscriber the result is HttpActionResult(false), which the caller then
		/// serializes like any other result.
		/// </summary>
		protected virtual HttpActionResult OnHttpAction(HttpActionArgs e)
		{
				HttpActionResult result = new HttpActionResult(false);
				if (HttpAction != null)
				{
						result = HttpAction(this, e);
				}
				return result;
		}

  }


 /// <summary>
 /// Wraps a Win32 event created through kernel32. A manual-reset event stays signalled until
 /// ResetEvent; an auto-reset event clears itself when it releases one waiter. If CreateEvent
 /// returns a null handle, every method does nothing and WaitForEvent reports a timeout.
 /// </summary>
 public class SyncObjectEvent : IDisposable
 {

		private bool manualReset = false;
		private bool disposed = false;
		private UIntPtr handleEvent = UIntPtr.Zero;

		public SyncObjectEvent(bool _manualReset)
		{
				manualReset = _manualReset;
				// Null attributes and a null name create an unnamed event with default security,
				// starting non-signalled.
				handleEvent = SafeNativeMethods.CreateEvent(UIntPtr.Zero, manualReset, false, UIntPtr.Zero);
		}

		public void RiseEvent()
		{
				if (handleEvent != UIntPtr.Zero) SafeNativeMethods.SetEvent(handleEvent);
		}

		public void ResetEvent()
		{
				// Runs only for manual-reset events, since an auto-reset event clears itself.
				if(handleEvent != UIntPtr.Zero && manualReset) SafeNativeMethods.ResetEvent(handleEvent);
		}

		public bool WaitForEvent(int wait_ms)
		{
				bool success = false;
				if (handleEvent != UIntPtr.Zero)
				{
						// WaitForSingleObject returns 0 (WAIT_OBJECT_0) when the event is
						// signalled; a timeout or failure gives false. A wait_ms of -1 would mean
						// INFINITE, but the HTTP caller turns negative values into 5000.
						if (SafeNativeMethods.WaitForSingleObject(handleEvent, wait_ms) == 0)
						{
								success = true;
						}
				}
				return success;
		}

		public void Dispose()
		{
				Dispose(true);
				GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The disposing flag is not used: the handle is unmanaged, so it is closed on both paths.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if(handleEvent != UIntPtr.Zero) SafeNativeMethods.CloseHandle(handleEvent);
				handleEvent = UIntPtr.Zero;
				disposed = true;
			}
		}

		~SyncObjectEvent()
		{
			Dispose(false);
		}

		[SuppressUnmanagedCodeSecurity]
		internal static class SafeNativeMethods
		{
				/// <summary>
				/// Handles are passed as UIntPtr; the name and attribute pointers are sent as zero.
				/// </summary>
				[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
				internal static extern UIntPtr CreateEvent(UIntPtr eventAttribut, bool manualReset, bool initialState, UIntPtr name);

				[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
				internal static extern bool SetEvent(UIntPtr handleEvent);

				[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
				internal static extern bool ResetEvent(UIntPtr handleEvent);

				[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
				internal static extern bool CloseHandle(UIntPtr handleEvent);

				/// <summary>
				/// Returns the raw wait code, which WaitForEvent compares with 0.
				/// </summary>
				[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
				internal static extern UInt32 WaitForSingleObject(UIntPtr handleEvent, int wait_ms);
		}
 }
}
