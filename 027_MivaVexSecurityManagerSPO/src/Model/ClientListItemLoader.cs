/*
 * Loads the items of a SharePoint list through CSOM and REST, returns them as ClientListItem
 * objects and registers folders in the list's folder cache. LoadItems runs a first pass that loads
 * every item. Only if some item has unique role assignments does it run a second pass that loads
 * just those items into the same ID-keyed dictionary, so later entries replace earlier ones. Under
 * the LoadProcess profile the first pass pages through the REST items endpoint by following
 * odata.nextLink. The second pass posts an XML body, read from an embedded resource, to
 * ProcessQuery and pages by p_ID. Responses are streamed through Json.NET, with GuidConverter
 * reshaping CSOM GUID strings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.SharePoint.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon;
using MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon.CSOM;
using MivaVex.Standard.Reflection;
using CsomJson = MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon.CSOM;

namespace MivaVex.SecurityManager.SPO.Model
{
	internal partial class ClientListItemLoader : ClientListItemLoaderBase
	{
		#region [ Private fields ]

		/// <summary>
		/// Request body templates read from embedded resources by the first constructor call and
		/// shared by every instance; an empty value means the resource has not been read yet.
		/// </summary>
		private static string CSOMUniqueItemsRequest = "";
		private static string CSOMItemsRequest = "";

		/// <summary>
		/// Fields always selected by the REST loader; BaseName, Title and TabName are appended only
		/// when the list defines them.
		/// </summary>
		private readonly ReadOnlyCollection<string> _defaultProperties =
			new ReadOnlyCollection<string>(new List<string>
			{
				"Id",
				"FileRef",
				"FileLeafRef",
				"EncodedAbsUrl",
				"Modified",
				"Created",
				"HasUniqueRoleAssignments",
				"FileSystemObjectType",
				"UniqueId"
			});

		private readonly ReadOnlyCollection<string> _fullProperties =
			new ReadOnlyCollection<string>(new List<string>
			{
				"Id",
				"FileRef",
				"BaseName",
				"FileLeafRef",
				"EncodedAbsUrl",
				"Modified",
				"Created",
				"HasUniqueRoleAssignments",
				"FileSystemObjectType",
				"UniqueId"
			});

		/// <summary>
		/// Replaces the {ListItemCollectionPosition} placeholder on the first CSOM page, so the
		/// query starts from the beginning of the list.
		/// </summary>
		private const string NullListItemCollectionPosition =
@"<Property Name=""ListItemCollectionPosition"" Type=""Null"" />";

		/// <summary>
		/// Used for later CSOM pages. The doubled braces come out of string.Format as literal
		/// braces, {0} takes the last item ID, and &amp;amp; is the XML-escaped ampersand, so an ID
		/// of 250 gives PagingInfo Paged=TRUE&amp;p_ID=250 once the XML is parsed.
		/// </summary>
		private const string ListItemPositionFormat =
@"<Property Name=""ListItemCollectionPosition"" TypeId=""{{922354eb-c56a-4d88-ad59-67496854efe1}}""><Property Name=""PagingInfo"" Type=""String"">Paged=TRUE&amp;p_ID={0}</Property></Property>";

		#endregion [ Private fields ]

		#region [ Constructors ]

		public ClientListItemLoader(ClientContext context, ClientList list)
			: base(context, list)
		{
			// Only a constructor call that finds the static string empty reads the resource; later
			// instances reuse the loaded text.
			if (string.IsNullOrEmpty(CSOMUniqueItemsRequest))
			{
				var assembly = System.Reflection.Assembly.GetAssembly(typeof(ClientListItemLoader));
				using (var resourceStream = assembly.GetManifestResourceStream("MivaVex.SecurityManager.SPO.Model.CSOMUniqueItemsRequest.txt"))
				{
					CSOMUniqueItemsRequest = new System.IO.StreamReader(resourceStream).ReadToEnd();
				};
			}

			if (string.IsNullOrEmpty(CSOMItemsRequest))
			{
				var assembly = System.Reflection.Assembly.GetAssembly(typeof(ClientListItemLoader));
				using (var resourceStream = assembly.GetManifestResourceStream("MivaVex.SecurityManager.SPO.Model.CSOMItemsRequest.txt"))
				{
					CSOMItemsRequest = new System.IO.StreamReader(resourceStream).ReadToEnd();
				}
			}
		}

		#endregion [ Constructors ]

		#region [ Internal & private methods ]

		/// <summary>
		/// Returns an empty list when the list has no items, when its BaseTemplate is 108, or when
		/// either pass throws. In that last case the exception is logged and everything loaded so
		/// far is discarded, because results are copied out only after both passes finish.
		/// </summary>
		public override List<ClientListItem> LoadItems()
		{
			var retVal = new List<ClientListItem>();
			if (_list.ItemCount == 0 || _list.BaseTemplate == 108)
				return retVal;

			Dictionary<int, ClientListItem> allListItems = new Dictionary<int, ClientListItem>();
			try
			{
				if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess)
				{
					// don't have to retrieve unique only, we'll get those in the pass afterwards
					loadListItemsLight(allListItems, false);
				}
				else
				{
					// don't have to retrieve unique only, we'll get those in the pass afterwards
					loadListItemsOfficialMethod(allListItems, false);
				}

				// The second pass runs only when the first pass found at least one item with
				// unique role assignments, and it overwrites those dictionary entries by ID.
				if (allListItems.Values.Any(x => x.HasUniqueRoleAssignments))
				{
					// load only items with unique permissions
					if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess)
						loadListItemsLight(allListItems, true);
					else
						loadListItemsOfficialMethod(allListItems, true);
				}
			}
			catch (Exception ex)
			{
				LogManager.WriteException(ex, "Failed at loading list items for list: " + _list.Title + " (" + _list.AbsoluteUrl + ")\n", false);
				return retVal;
			}

			// create retval items and add to folder cache if needed

			foreach (var pair in allListItems)
			{
				var item = pair.Value;
				retVal.Add(item);

				// Only folder items are added to the list's folder cache, keyed by URL with their
				// ID.
				if (item.ObjectType == SharePointObjectTypeEnum.Folder)
				{
					_list.AddToFoldersCache(item.Url, item.ID);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Applies the same empty-list guards and folder caching as LoadItems to a single
		/// non-recursive load. Because items are added inside the try block, a failure part-way
		/// through returns the items collected before the exception.
		/// </summary>
		public override List<ClientListItem> LoadItemsNonRecursive()
		{
			var retVal = new List<ClientListItem>();
			if (_list.ItemCount == 0 || _list.BaseTemplate == 108)
				return retVal;

			try
			{
				var items = loadListItemsNonRecursive();

				// create retval items and add to folder cache if needed

				foreach (var pair in items)
				{
					var item = (ClientListItem) pair.Value;
					retVal.Add(item);

					if (item.ObjectType == SharePointObjectTypeEnum.Folder)
					{
						_list.AddToFoldersCache(item.Url, item.ID);
					}
				}

				return retVal;
			}
			catch (Exception ex)
			{
				LogManager.WriteException(ex, "Failed at loading list items for list: " + _list.Title + " (" + _list.AbsoluteUrl + ")\n", false);
				return retVal;
			}
		}

		#endregion [ Internal & private methods ]

		#region [ Private methods ]

		/// <summary>
		/// Builds View XML with one FieldRef per non-empty field name plus a RowLimit. For example,
		/// rowLimit 100 with Id and FileRef gives a ViewFields element holding two FieldRef
		/// elements and RowLimit 100. An empty field array leaves out ViewFields, and a rowLimit of
		/// zero or less throws.
		/// </summary>
		private static CamlQuery createAllFirstLevelItemsQuery(int rowLimit, params string[] viewFields)
		{
			if (rowLimit <= 0)
				throw new ArgumentOutOfRangeException("rowLimit");
			if (viewFields == null)
				throw new ArgumentNullException("viewFields");

			var retVal = new CamlQuery();

			StringBuilder xml = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings() { OmitXmlDeclaration = true }))
			{
				writer.WriteStartElement("View");

				if (viewFields.Length > 0)
				{
					writer.WriteStartElement("ViewFields");
					foreach (string viewField in viewFields)
					{
						if (string.IsNullOrEmpty(viewField))
							continue;

						writer.WriteStartElement("FieldRef");
						writer.WriteAttributeString("Name", viewField);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}

				writer.WriteElementString("RowLimit", rowLimit.ToString(System.Globalization.CultureInfo.InvariantCulture));

				writer.WriteEndElement();
				writer.Close();
			}

			retVal.ViewXml = xml.ToString();

			return retVal;
		}

		/// <summary>
		/// A full load goes through REST; a unique-only load goes through the CSOM query built from
		/// the unique-items template.
		/// </summary>
		private void loadListItemsLight(Dictionary<int, ClientListItem> allListItems, bool retrieveOnlyUnique)
		{
			if (!retrieveOnlyUnique)
			{
				// MUCH faster than loading item per item
				loadListItemsLightRest(allListItems);
				return;
			}

			// 1. CSOM based solution (less network traffic, faster)
			loadListItemsByCSOMQueryLightUniqueOnly(allListItems);
		}

		private void loadListItemsLightRest(Dictionary<int, ClientListItem> allListItems)
		{
			var selectProperties = new List<string>();
			selectProperties.AddRange(_defaultProperties);

			var list = _list.List;

			// Each optional field is appended only when the list has a field with that internal
			// name.
			if (list.Fields.Any(x => x.InternalName == "BaseName")) selectProperties.Add("BaseName");
			if (list.Fields.Any(x => x.InternalName == "Title")) selectProperties.Add("Title");
			if (list.Fields.Any(x => x.InternalName == "TabName")) selectProperties.Add("TabName");

			string webPart = _list.ParentWeb.AbsoluteUrl.TrimEnd('/');
			// When the list URL does not contain the parent web URL, the web part is rebuilt from
			// the list URL. It keeps as many slash-separated segments as the parent web URL has,
			// so a parent URL that splits into five segments keeps the first five segments of the
			// list URL.
			if (!_list.AbsoluteUrl.Contains(_list.ParentWeb.AbsoluteUrl))
			{
				int i = _list.ParentWeb.AbsoluteUrl.Split('/').Length;
				string[] url = _list.AbsoluteUrl.Split('/').Take(i).ToArray();
				webPart = String.Join("/", url);
			}

			// The skiptoken p_ID=0 starts paging before the first item and $top sets the page
			// size; later pages use the server's nextLink as given.
			var requestUrlTemplate = webPart + "/_api/web/lists('{0}')/items?$select={1}&$skiptoken=Paged=TRUE&p_ID=0&$top={2}";

			string requestUrl = string.Format(requestUrlTemplate, list.Id.ToString("D"), String.Join(",", selectProperties),
				INT_MaxItemsToReturn);
			bool hasMoreData = true;

			do
			{
				try
				{
					// Each page is one retried request. requestUrl and hasMoreData are set inside
					// the lambda, and the do-while reads them to decide whether to fetch the next
					// page.
					RetryHelper.RetryWebRequest(new Action(() =>
					{
						using (WebRequestExecutor wreq =
							_context.WebRequestExecutorFactory.CreateWebRequestExecutor(_context, requestUrl))
						{
							wreq.WebRequest.Method = "GET";
							wreq.WebRequest.Accept = "application/json; odata=nometadata";
							wreq.WebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
							wreq.WebRequest.ContentLength = 0;
							wreq.WebRequest.Timeout = INT_TimeoutInMiliseconds;

							wreq.Execute();

							using (var stream = wreq.GetResponseStream())
							{
								using (var sr = new StreamReader(stream))
								{
									using (JsonTextReader reader = new JsonTextReader(sr))
									{
										JsonSerializer deserializer = new JsonSerializer();
										var response = (ListItemsResponse)deserializer.Deserialize(reader, typeof(ListItemsResponse));

										foreach (var item in response.value)
										{
											// Indexing by ID overwrites an existing entry for the
											// same item instead of throwing on a duplicate key.
											allListItems[item.ID] = new ClientLightListItem(_list, item, _context);
										}

										// get ready for the next chunk
										if (!string.IsNullOrEmpty(response.NextLink))
										{
											requestUrl = response.NextLink;
										}

										// A missing or empty nextLink marks the last page and ends
										// the loop.
										hasMoreData = !string.IsNullOrEmpty(response.NextLink);
									}
								}
							}
						}
					}));
				}
				catch (WebException we)
				{
					// Without an HTTP response there is no body to log, so the exception
					// propagates unchanged.
					var httpWebResponse = we.Response as HttpWebResponse;
					if (httpWebResponse == null)
					{
						throw;
					}

					using (httpWebResponse)
					{
						using (var stream = httpWebResponse.GetResponseStream())
						{
							using (var sr = new StreamReader(stream))
							{
								string responseString = sr.ReadToEnd();
								try
								{
									// If the body is an OData error with a message, only that
									// message is logged; otherwise the raw body is logged. A body
									// that fails to parse is not logged at all, and the
									// WebException is rethrown in every case.
									var errorResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ErrorResponse>(responseString);
									if (errorResponse != null && errorResponse.Error != null && errorResponse.Error.Message != null)
									{
										responseString = errorResponse.Error.Message.Value;
									}

									LogManager.WriteEntry("Error while loading list " + _list.AbsoluteUrl + ": " + responseString + "\r\nRequest URL:" +
									                      requestUrl, EventLogEntryType.Error, false, false);

								}
								catch (Exception) { }
							}
						}
					}

					throw;
				}
			} while (hasMoreData);
		}

		private void loadListItemsByCSOMQueryLightUniqueOnly(
			Dictionary<int, ClientListItem> allListItems)
		{
			loadListItemsByCSOMQueryLightCore(CSOMUniqueItemsRequest, allListItems);
		}

		/// <summary>
		/// Pages through ProcessQuery. Each iteration fills the template placeholders, posts the
		/// body, reads the next collection position from the response and merges the returned
		/// items, stopping when no position comes back.
		/// </summary>
		private void loadListItemsByCSOMQueryLightCore(string requestBodyTemplate,
			Dictionary<int, ClientListItem> allListItems)
		{
			int? listItemCollectionPosition = null;
			do
			{
				// The template is copied on each iteration so the placeholders are present to
				// replace for every page.
				string requestBody = requestBodyTemplate;

				//remove return carriages, some servers don't like it
				requestBody = requestBody.Replace("\r", "");

				//remove new line feed, some servers don't like it
				requestBody = requestBody.Replace("\n", "");

				// Fills the placeholder with the Identity value of the list's object path, which
				// the template uses to refer to this list.
				requestBody = requestBody.Replace(
					"{ListObjectPathIdentity}",
					_list.List.Path.GetPropertyValue<string>("Identity")
					);

				requestBody = requestBody.Replace(
					"{MaxItemsToReturn}",
					INT_MaxItemsToReturn.ToString()
					);

				// The Title property element is removed when the list has no Title field; the
				// literal must match the template text exactly for Replace to find it.
				if (!_list.List.Fields.Any(x => x.InternalName == "Title"))
				{
					requestBody = requestBody.Replace(
						@"<Property Name=""Title"" ScalarProperty=""true"" />",
						""
						);
				}

				// The first page sends a null position; later pages send the last p_ID read from
				// the previous response.
				if (!listItemCollectionPosition.HasValue)
				{
					requestBody = requestBody.Replace(
						"{ListItemCollectionPosition}",
						NullListItemCollectionPosition
						);

				}
				else
				{
					requestBody = requestBody.Replace(
						@"{ListItemCollectionPosition}",
						string.Format(ListItemPositionFormat, listItemCollectionPosition.Value)
						);
				}

				RetryHelper.RetryWebRequest(new Action(() =>
				{
					var uri = new Uri(_context.Url.TrimEnd('/') + "/_vti_bin/client.svc/ProcessQuery");

					using (var wreq =
						_context.WebRequestExecutorFactory.CreateWebRequestExecutor(_context, uri.ToString()))
					{
						wreq.RequestContentType = "text/xml";
						wreq.WebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
						wreq.WebRequest.Timeout = INT_TimeoutInMiliseconds;

						// The force-authentication header is added only under default
						// authentication; the digest header is added only when form digest
						// handling is on and a digest is returned.
						if (_context.AuthenticationMode == ClientAuthenticationMode.Default)
						{
							wreq.RequestHeaders["X-RequestForceAuthentication"] = "true";
						}

						if (_context.FormDigestHandlingEnabled)
						{
							var formDigestInfo = _context.EnsureFrmDigest(3);
							if (formDigestInfo != null)
								wreq.RequestHeaders["X-RequestDigest"] = formDigestInfo.DigestValue;
						}
						// The body is encoded into a memory buffer first so its exact byte length
						// is known when it is copied to the request stream.
						var ms = new MemoryStream();
						var sw = new StreamWriter(ms);
						sw.Write(requestBody);
						sw.Flush();

						using (Stream requestStream = wreq.GetRequestStream())
						{
							requestStream.Write(ms.ToArray(), 0, (int)ms.Length);
							requestStream.Flush();
						}


						wreq.Execute();

						using (var stream = wreq.GetResponseStream())
						{
							using (var sr = new StreamReader(stream))
							{
								using (JsonTextReader reader = new JsonTextReader(sr))
								{
									//error processing
									if (!reader.ReadToProperty("ErrorInfo"))
									{
										throw new InvalidOperationException("tried to read invalid json");
									}
									if ("ErrorInfo".Equals(reader.Value))
									{
										reader.Read();

										if (reader.TokenType == JsonToken.StartObject)
										{
											JsonSerializer deserializer = new JsonSerializer();
											throw new CSOMException(deserializer.Deserialize<CSOMExceptionDetails>(reader));
										}
									}
									else
									{
										throw new InvalidOperationException();
									}

									// find super long string with IDs
									if (!reader.ReadToProperty("ListItemCollectionPosition"))
									{
										throw new InvalidOperationException("tried to read invalid json");
									}

									int? newListItemCollectionPosition = null;
									reader.Read();

									// Only an object value carries PagingInfo; a null position
									// leaves newListItemCollectionPosition null, which ends the
									// loop after this page.
									if (reader.TokenType == JsonToken.StartObject)
									{
										if (!reader.ReadToProperty("PagingInfo"))
										{
											throw new InvalidOperationException("tried to read invalid json");
										}

										var pagingString = reader.ReadAsString();

										// Takes the text after p_ID=, so Paged=TRUE&p_ID=250 gives
										// 250. Text that does not parse as an integer leaves the
										// position null.
										if (!string.IsNullOrEmpty(pagingString) && pagingString.Contains("p_ID="))
										{
											string result = pagingString.Substring(pagingString.IndexOf("p_ID") + 5);
											int intValue = 0;
											if (int.TryParse(result, out intValue))
											{
												newListItemCollectionPosition = intValue;
											}
										}
									}

									// Receiving the same position twice would request the same
									// page forever, so it throws instead.
									if (listItemCollectionPosition.HasValue)
									{
										// should not happend
										// avoid inifinite loop though

										if (listItemCollectionPosition == newListItemCollectionPosition)
											throw new InvalidOperationException("new list item position should be different than the previous one");
									}
									listItemCollectionPosition = newListItemCollectionPosition;

									// Items come from the next _Child_Items_ array after the
									// position. The reader is moved to the array start so the
									// whole list deserializes in one call.
									if (reader.ReadToProperty("_Child_Items_"))
									{
										JsonSerializer deserializer = new JsonSerializer();

										// fix => CSOM returns "raw" string format for GUIDs, while GRAPH returns proper data. We're transforming this always try to json serialize
										deserializer.Converters.Add(new GuidConverter());

										while (reader.TokenType != JsonToken.StartArray)
										{
											if (!reader.Read())
											{
												throw new InvalidOperationException("tried to read invalid json");
											}
										}
										var items = deserializer.Deserialize<List<CsomJson.DeserializedListItem>>(reader);

										foreach (var item in items)
										{
											// As in the REST path, entries are keyed by ID, so
											// unique-only items replace those from the first pass.
											allListItems[item.ID] = new ClientLightListItem(_list, item, _context);
										}
									}
								}
							}
						}


					}
				}));
			} while (listItemCollectionPosition.HasValue);
		}

		#endregion [ Private methods ]

		/// <summary>
		/// CSOM returns "raw" string format for GUIDs, while GRAPH returns proper data.
		/// Just wanted to have a uniform way to handle this and transform the data into proper JSON format
		/// </summary>
		public class GuidConverter : JsonConverter
		{
			/// <summary>
			/// Writes a Guid in its default string form and null as JSON null; any other type
			/// throws.
			/// </summary>
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				if (value == null)
				{
					writer.WriteNull();
					return;
				}

				if (!(value is Guid))
				{
					throw new JsonSerializationException("Expected guid object value");
				}

				writer.WriteValue(value.ToString());
			}

			/// <summary>
			/// Accepts only null or a string token. It skips six leading characters and parses the
			/// next 36, the length of a hyphenated GUID. A shorter or malformed string is rethrown
			/// as JsonSerializationException carrying the raw value.
			/// </summary>
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
				{
					return null;
				}

				if (reader.TokenType != JsonToken.String)
				{
					throw new JsonSerializationException(string.Format("Unexpected token or value when parsing guid. Token: {0}, Value: {1}", reader.TokenType, reader.Value));
				}

				try
				{
					return new Guid(((string)reader.Value).Substring(6, 36));
				}
				catch (Exception ex)
				{
					throw new JsonSerializationException(string.Format("Error parsing guid: {0}", reader.Value), ex);
				}
			}

			/// <summary>
			/// Limits the converter to Guid members, such as UniqueId on the CSOM item shape.
			/// </summary>
			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof (Guid);
			}
		}
	}
}
