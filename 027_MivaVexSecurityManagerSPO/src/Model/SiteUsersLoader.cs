/*
 * Loads the users of a SharePoint web, choosing a loading route by the process-wide load profile.
 * The REST route pages through the web's SiteUsers endpoint 5000 at a time, wraps each entry in a
 * ClientLightUser, and stops asking for AadObjectId after a request times out.
 */
using Microsoft.SharePoint.Client;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace MivaVex.SecurityManager.SPO.Model
{
    internal partial class SiteUsersLoader
	{
		private readonly ClientContext _context;
		private readonly ClientWeb _web;

		/// <summary>
		/// Fields requested through $select, joined with commas.
		/// </summary>
		private readonly ReadOnlyCollection<string> _defaultProperties = new ReadOnlyCollection<string>(new List<string>
		{
			"Id",
			"LoginName",
			"Title",
			"PrincipalType",
			"Email",
			"IsShareByEmailGuestUser",
			"IsEmailAuthenticationGuestUser",
			"IsSiteAdmin",
			"AadObjectId"
		});

		/// <summary>
		/// The same fields without AadObjectId, used once a request has timed out.
		/// </summary>
		private readonly ReadOnlyCollection<string> _propertiesWithoutAadObjectId = new ReadOnlyCollection<string>(new List<string>
		{
			"Id",
			"LoginName",
			"Title",
			"PrincipalType",
			"Email",
			"IsShareByEmailGuestUser",
			"IsEmailAuthenticationGuestUser",
			"IsSiteAdmin"
		});

		public SiteUsersLoader(ClientContext context, ClientWeb web)
		{
			_context = context;
			_web = web;
		}

		public List<ClientUser> LoadSiteUsers()
		{
			// The LoadProcess profile takes the route that also loads AadObjectId; any other
			// profile takes the plain route.
			if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess)
			{
				return loadSiteUsersOfficialMethodWithAADObjectID();
			}

			return loadSiteUsersOfficialMethod();
		}
		
		private List<ClientUser> loadSiteUsersREST()
		{
			var siteUsers = new List<ClientUser>();

			string siteUrl = _web.AbsoluteUrl.TrimEnd('/');
			// Double braces survive interpolation as {0} and {1} for the later string.Format,
			// while {5000} is filled in at once as $top=5000; ordering by Id gives each $skip page
			// a fixed order.
			string urlFormatTemplate = $"{siteUrl}/_api/web/SiteUsers?$select={{0}}&$skip={{1}}&$top={5000}&$orderby=Id";

			bool hasMoreData = true;
			int skip = 0;

			//this flag is a workaround for failing requests because of using AadObjectId property in $select
			//this property requires fetching data from an external resource which seems to be the reason for the timeouts
			var failedWithAadObjectId = false;
			string url = null;

			do
			{
				try
				{
					RetryHelper.RetryWebRequest(() =>
					{
						try
						{
							// The URL is rebuilt on every attempt, so once a timeout has set the
							// flag, a later attempt asks for the fields without AadObjectId.
							if (!failedWithAadObjectId)
							{
								url = string.Format(urlFormatTemplate, string.Join(",", _defaultProperties), skip);
							}
							else
							{
								url = string.Format(urlFormatTemplate, string.Join(",", _propertiesWithoutAadObjectId), skip);
							}

							using (var executor = _context.WebRequestExecutorFactory.CreateWebRequestExecutor(_context, url))
							{
								executor.WebRequest.Method = "GET";
								//this Accept header is necessary for getting AadObjectId, other Accept header values did not return this property for some reason
								executor.WebRequest.Accept = "application/json; odata=nometadata";
								executor.WebRequest.Timeout = ClientListItemLoaderBase.INT_TimeoutInMiliseconds;

								executor.Execute();
								using (var responseStream = executor.GetResponseStream())
								{
									using (StreamReader reader = new StreamReader(responseStream))
									{
										using (var jsonReader = new Newtonsoft.Json.JsonTextReader(reader))
										{
											var serializer = new JsonSerializer();
											var collection = (SiteUsersResponse)serializer.Deserialize(jsonReader, typeof(SiteUsersResponse));

											var collectionCount = collection.value.Count;
											foreach (var user in collection.value)
											{
												siteUsers.Add(new ClientLightUser(user, _context));
											}

											// A full page means more may follow: 12,000 users come
											// back as 5000, 5000 and 2000 with skip 0, 5000 and
											// 10000, and the short last page ends the loop.
											if (collectionCount == 5000)
											{
												hasMoreData = true;
												skip += 5000;
											}
											else
											{
												hasMoreData = false;
											}
										}
									}
								}
							}
						}
						catch (WebException webEx) {
							if (webEx.Status == WebExceptionStatus.Timeout)
							{
								// Only a timeout switches the field list; the exception is
								// rethrown in every case so it leaves the lambda for the retry
								// helper.
								failedWithAadObjectId = true;
							}
							throw;
						}
					});
				}
				catch (WebException reqEx)
				{
					using (HttpWebResponse response = reqEx.Response as HttpWebResponse)
					{
						// Without a response there is nothing to log, so the original exception is
						// rethrown.
						if (response == null)
							throw;

						using (var responseStream = response.GetResponseStream())
						{
							using (var reader = new StreamReader(responseStream))
							{
								var responseText = reader.ReadToEnd();

								try
								{
									// If the body is JSON with an error message, that message
									// replaces the raw text in the log entry; parse or log
									// failures are ignored.
									var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(responseText);
									if (errorResponse != null && errorResponse.Error != null && errorResponse.Error.Message != null)
									{
										responseText = errorResponse.Error.Message.Value;
									}

									LogManager.WriteEntry($"Error while loading site users {_web.AbsoluteUrl}: {responseText}\r\nRequest URL:{url}", EventLogEntryType.Error);
								}
								catch (Exception)
								{
								}
							}
						}
					}
					// After logging, the exception is rethrown, so users gathered from earlier
					// pages are not returned.
					throw;
				}
			} while (hasMoreData);

			return siteUsers;
		}
	}
}
