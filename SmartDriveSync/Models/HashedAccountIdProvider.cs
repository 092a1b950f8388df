namespace SmartDriveSync.Models
{
    using System;
    using System.Net.Http;
    using System.Windows;
    using CommunicationDefinitions.Interfaces;
    using NLog;
    using JalneTia.PcSync.Logic.Utilities.Contracts.Json;

	/// <summary>
	/// Realisation of the <see cref="IHashedAccountIdProvider"/> interface.
	/// </summary>
	public class HashedAccountIdProvider : IHashedAccountIdProvider
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly IPersonalAgentContextService personalAgentContextService;
		private readonly IJsonService jsonService;
		private readonly string userAgent;

		/// <summary>
		/// Initializes a new instance of the <see cref="HashedAccountIdProvider"/> class.
		/// </summary>
		/// <param name="personalAgentContextService">
		/// The personal agent context service.
		/// </param>
		/// <param name="jsonService">
		/// The json service.
		/// </param>
		/// <param name="userAgent">
		/// The user agent.
		/// </param>
		public HashedAccountIdProvider(IPersonalAgentContextService personalAgentContextService, IJsonService jsonService, string userAgent)
		{
			if (personalAgentContextService == null)
			{
				throw new ArgumentNullException("personalAgentContextService");
			}

			if (jsonService == null)
			{
				throw new ArgumentNullException("jsonService");
			}

			this.personalAgentContextService = personalAgentContextService;
			this.jsonService = jsonService;
			this.userAgent = userAgent;
		}

		/// <summary>
		/// Gets the hashed account id.
		/// </summary>
		/// <param name="userName">
		/// The user name.
		/// </param>
		/// <param name="password">
		/// The password.
		/// </param>
		/// <returns>
		/// The hased account id.
		/// </returns>
		public string GetHashedAccountId(string userName, string password)
		{
			// Makes two requests. The service context gives the user data address in
			// MobSI.UserData.accountId, and a JSON GET on that address returns the hashed id.
			Logger.Debug("+++");

			try
			{
				string serviceContext = this.personalAgentContextService.GetServiceContext(userName, password);
				PacsResponse pacsResponse = this.jsonService.ParseJson<PacsResponse>(serviceContext);
				// The accountId value is used as a request address, not as an id.
				string userdataAdress = pacsResponse.MobSi.UserData.Accountid;

                HttpClient httpClient = new HttpClient
				{
					DefaultRequestHeaders =
					{
						{ "Accept", "application/json" },
						{ "User-Agent", this.userAgent }
					}
				};

				// Blocks the calling thread until the response arrives. HashedAccountIdUpdater
				// calls this on its own background thread.
				string userdataResponse = httpClient.GetStringAsync(userdataAdress).Result;
				AccountInformation accountInformation = this.jsonService.ParseJson<AccountInformation>(userdataResponse);
				return accountInformation.Details.HashedUasAccountId;
			}
			catch (Exception e)
			{
				// Any failure is logged and yields an empty string, which HashedAccountIdUpdater
				// treats as "try again later". This includes a missing part in either response.
				Logger.Debug(e);
			}

			return string.Empty;
		}
	}
}
