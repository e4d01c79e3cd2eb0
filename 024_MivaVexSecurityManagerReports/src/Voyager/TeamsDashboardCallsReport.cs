/*
 * Builds the Teams meetings dashboard model from call records that the Voyager client returns for
 * the selected date range and tenant. Callers without global read access get the query limited to
 * their subordinates' user ids. A single pass over the records counts meetings and private calls,
 * tracks the longest duration, tallies modalities and groups calls into per-day buckets keyed
 * "yyyy-MM-dd". buildComplexChartsDataSeries then walks every day of the range to produce
 * day-aligned series. The chart helpers turn the totals into label/value pairs. No records yields
 * a null model.
 */
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static MivaVex.SecurityManager.Business.Filters.BuiltinFilters;

namespace MivaVex.SecurityManager.Reports.Voyager
{
	[ReportDescriptor(ReportTypeEnum.TeamsDashboardCallsReport, "Meetings", "", new ReportTagEnum[] { })]
	public class TeamsDashboardCallsReport : VoyagerReportBase<TeamsDashboardCallsViewModel, TeamsDashboardCallsViewModel>
	{
		public TeamsDashboardCallsReport(IVoyagerServiceClientFactory voyagerServiceClientFactory, IPrincipalService principalService, ITenantRepository tenantRepository)
			: base(voyagerServiceClientFactory, tenantRepository)
		{
			this.ReportSettings.ControlType = ReportControlTypeEnum.Grid;
			_principalService = principalService;
		}

		protected override async Task<TeamsDashboardCallsViewModel> loadDataInternal()
		{
			var client = createVoyagerServiceClient();

			var dateFilter = this.getAnalyticsDateFilterValue();
			var tenantIdFilterValue = this._currentFilters.GetFilterValue<int>(TenantsFilter).First();

			// subordinateUserIds stays null when the caller has global read access; otherwise it
			// holds the ids of principals that the permitted database ids resolve to.
			var sitePermissions = this._securityContext.GetSubordinates(tenantIdFilterValue);
			IEnumerable<string> subordinateUserIds = null;
			if (!sitePermissions.HasGlobalReadAccess)
			{
				var userIds = await _principalService.GetAllPrincipals(tenantIdFilterValue, sitePermissions.DatabaseIdsWithPermissions.ToList());
				subordinateUserIds = userIds.Select(x => x.Id.ToString());
			}

			var queryResult = await client.GetTeamsCallsDashboardReport(dateFilter.From, dateFilter.To, subordinateUserIds);
			var queryStatistics = queryResult.Result;
			if (!queryStatistics.Any())
			{
				// Returns null instead of an empty model; the later Average call would throw on an
				// empty sequence.
				return null;
			}

			var modalitiesData = new Dictionary<CallModalities, int>();

			var chartsDataByDate = new Dictionary<string, MeetingChartsData>();

			var privateCallsCount = 0;
			var totalMeetings = 0;

			var maximumCallDuration = 0d;

			foreach (var callRecord in queryStatistics)
			{
				totalMeetings++;
				if (callRecord.PrivateCall)
				{
					privateCallsCount++;
				}

				if (callRecord.Duration > maximumCallDuration)
				{
					maximumCallDuration = callRecord.Duration;
				}

				// Adds one per listed modality, so a call with two modalities adds one to each.
				callRecord.Modalities.ForEach(mod =>
				{
					if (!modalitiesData.ContainsKey(mod))
					{
						modalitiesData.Add(mod, 0);
					}

					modalitiesData[mod] += 1;
				});

				// Calls are bucketed by calendar day of StartTime; the bucket's Date is midnight
				// of that day.
				var chartDataKey = this.getMeetingsChartDataKey(callRecord.StartTime);

				if (!chartsDataByDate.ContainsKey(chartDataKey))
				{
					chartsDataByDate.Add(chartDataKey, new MeetingChartsData()
					{
						Date = new DateTime(callRecord.StartTime.Year, callRecord.StartTime.Month, callRecord.StartTime.Day),
						Durations = new List<double>(),
						Participants = new HashSet<string>(),
						MeetingSize = new Dictionary<CallSizeEnum, int>()
					});
				}

				chartsDataByDate[chartDataKey].Durations.Add(callRecord.Duration);
				// Participants is a set, so a user appearing in several calls on one day counts
				// once for that day.
				chartsDataByDate[chartDataKey].Participants.AddRange(callRecord.Participants.Select(x => x.UserId));

				// A call whose participant count fits no annotated range still counts toward
				// Durations but adds nothing to MeetingSize.
				var callSize = getCallSizeEnum(callRecord.Participants.Count);
				if (callSize.HasValue)
				{
					if (!chartsDataByDate[chartDataKey].MeetingSize.ContainsKey(callSize.Value))
					{
						chartsDataByDate[chartDataKey].MeetingSize.Add(callSize.Value, 0);
					}

					chartsDataByDate[chartDataKey].MeetingSize[callSize.Value] += 1;
				}
			}

			var complexSeriesData = this.buildComplexChartsDataSeries(chartsDataByDate, dateFilter); 

			// Every participant entry of every call, not distinct users; only UniqueParticipants
			// applies Distinct.
			var allParticipants = queryStatistics.SelectMany(x => x.Participants);

			var model = new TeamsDashboardCallsViewModel()
			{
				AverageMeetingDuration = Math.Round(queryStatistics.Average(x => x.Duration), 2),
				LongestMeetingDuration = Math.Round(maximumCallDuration, 2),
				UniqueParticipants = allParticipants.Select(x => x.UserId).Distinct().Count(),
				TotalMeetings = totalMeetings,
				Platforms = buildCallsPlatformChartData(allParticipants),
				CallModalities = buildCallsModalitiesChartData(modalitiesData),
				CallsPrivacy = buildCallPrivacyChartData(privateCallsCount, totalMeetings - privateCallsCount),
				DatesSeriesData = complexSeriesData.Item1,
				UniqueMeetingsSeriesData = complexSeriesData.Item2,
				AverageDurationSeriesData = complexSeriesData.Item3,
				CallSizesSeriesData = complexSeriesData.Item4,
			};

			return model;
		}

		private string getMeetingsChartDataKey(DateTime date)
		{
			return $"{date:yyyy-MM-dd}";
		}

		// Returns the first CallSizeEnum value, in Enum.GetValues order, whose annotated range
		// contains the count, or null when none does.
		private CallSizeEnum? getCallSizeEnum(int numberOfParticipants)
		{
			var callSizes = Enum.GetValues(typeof(CallSizeEnum)).Cast<CallSizeEnum>();

			foreach (var callSize in callSizes)
			{
				if (callSize.IsValueInAnnottatedRange(numberOfParticipants))
				{
					return callSize;
				}
			}

			return null;
		}

		// Counts participant entries, so one user on Windows in three calls adds 3 to the first
		// bar.
		private List<SimpleChartData> buildCallsPlatformChartData(IEnumerable<Point.Voyager.Dtos.CallParticipant> callParticipants)
		{
			var data = new List<SimpleChartData>()
			{
				new SimpleChartData()
				{
					Label = "From Microsoft Windows",
					Value = callParticipants.Count(x => x.WindowsPlatform),
				},
				new SimpleChartData()
				{
					Label = "From Other Platform",
					Value = callParticipants.Count(x => !x.WindowsPlatform),
				}
			};

			return data;
		}

		// Lists every CallModalities value, with 0 for any that no call used, ordered from most to
		// least used.
		private List<SimpleChartData> buildCallsModalitiesChartData(Dictionary<CallModalities, int> modalitiesDictionary)
		{
			var modalitiesChartData = new List<SimpleChartData>();

			var modalities = Enum.GetValues(typeof(CallModalities)).Cast<CallModalities>();

			foreach (var modality in modalities)
			{
				// modality with zero participants
				if (!modalitiesDictionary.ContainsKey(modality))
				{
					modalitiesChartData.Add(new SimpleChartData()
					{
						Label = modality.GetDescription(),
						Value = 0,
					});
				}
				else
				{
					modalitiesChartData.Add(new SimpleChartData()
					{
						Label = modality.GetDescription(),
						Value = modalitiesDictionary[modality],
					});
				}
			}

			return modalitiesChartData.OrderByDescending(x => x.Value).ToList();
		}

		private List<SimpleChartData> buildCallPrivacyChartData(int privateCalls, int publicCalls)
		{
			var data = new List<SimpleChartData>()
			{
				new SimpleChartData()
				{
					Label = "Private Meeting",
					Value = privateCalls,
				},
				new SimpleChartData()
				{
					Label = "Group Call",
					Value = publicCalls,
				}
			};

			return data;
		}

		// Emits one value per day from From through To in every series, so index i refers to the
		// same day everywhere. For example, a range of the 1st to the 3rd with 4 calls only on the
		// 2nd gives meeting counts [0, 4, 0]. The loop advances dateFilter.From itself, one day
		// per step, until it passes To.
		private (ChartSeriesData dates, ChartSeriesData numberOfMeetings, ChartSeriesData averageCallDuration, Dictionary<int, ChartSeriesData> callSizesData) buildComplexChartsDataSeries(
			Dictionary<string, MeetingChartsData> data, DateFilterDTO dateFilter)
		{
			var datesSeries = new ChartSeriesData()
			{
				Values = new List<object>(),
			};

			var numberOfMeetingsSeries = new ChartSeriesData()
			{
				Label = "Number of Meetings",
				Values = new List<object>(),
			};

			var averageCallDurationSeries = new ChartSeriesData()
			{
				Label = "Average Call Duration",
				Values = new List<object>(),
			};

			// One series per call size, keyed by the enum's integer value and labelled with its
			// range description.
			var callSizesData = new Dictionary<int, ChartSeriesData>();
			foreach (var rangedEnum in Enum.GetValues(typeof(CallSizeEnum)).Cast<CallSizeEnum>())
			{
				callSizesData.Add((int) rangedEnum, new ChartSeriesData()
				{
					Label = rangedEnum.GetRangeAttributeDescription(),
					Values = new List<object>(),
				});
			}

			while (dateFilter.From <= dateFilter.To)
			{
				datesSeries.Values.Add(dateFilter.From);

				var dataKey = this.getMeetingsChartDataKey(dateFilter.From);
				if (data.TryGetValue(dataKey, out var chartsData))
				{
					numberOfMeetingsSeries.Values.Add(chartsData.Durations.Count);
					// Average duration of that day's calls, rounded to two decimals; days without
					// calls get 0 below.
					averageCallDurationSeries.Values.Add(Math.Round(chartsData.Durations.Average(),2));

					foreach (var rangedEnum in Enum.GetValues(typeof(CallSizeEnum)).Cast<CallSizeEnum>())
					{
						// Sizes with no calls that day still get a 0 so the series stays aligned
						// with the dates.
						if (data[dataKey].MeetingSize.TryGetValue(rangedEnum, out var callTypeCount))
						{
							callSizesData[(int) rangedEnum].Values.Add(callTypeCount);
						}
						else
						{
							callSizesData[(int)rangedEnum].Values.Add(0);
						}
					}
				}
				else
				{
					numberOfMeetingsSeries.Values.Add(0);
					averageCallDurationSeries.Values.Add(0);

					foreach (var rangedEnum in Enum.GetValues(typeof(CallSizeEnum)).Cast<CallSizeEnum>())
					{
						callSizesData[(int)rangedEnum].Values.Add(0);
					}
				}

				dateFilter.From = dateFilter.From.AddDays(1);
			}

			return (datesSeries, numberOfMeetingsSeries, averageCallDurationSeries, callSizesData);
		}
		protected IPrincipalService _principalService;
	}

	/// <summary>
	/// Per-day accumulator filled in loadDataInternal; buildComplexChartsDataSeries reads its
	/// Durations and MeetingSize to build the daily series.
	/// </summary>
	class MeetingChartsData
	{
		public DateTime Date { get; set; }

		public HashSet<string> Participants { get; set; }

		public List<double> Durations { get; set; }

		public Dictionary<CallSizeEnum, int> MeetingSize { get; set; }
	}
}
