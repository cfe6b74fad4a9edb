/*
 * Wraps Microsoft Graph user, license, organization and directory-role calls behind the O365Api
 * contract, authenticating through ADAL with a user name and password. Every public operation
 * builds a Graph request and wraps it in a TraceRecord. It blocks on the async call with Result or
 * Wait, then writes the record in a finally block, so the trace is written on success, failure or
 * early return. Failures are unwrapped from AggregateException and converted by
 * CreateO365Exception into O365Exception or O365InvalidCredentialException. Paged results go
 * through PagedCollectionVisitor subclasses, which follow NextPageRequest links and fill a result
 * that the caller reads after VisitAll returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Tracing;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal class GraphO365Api : O365Api
	{
		/// <summary>
		/// Every request is built from this client; both constructors set it, and Dispose releases
		/// its HTTP provider.
		/// </summary>
		private IGraphServiceClient adClient;
		/// <summary>
		/// Only used to format the multi-factor error message; the constructor that takes a ready
		/// client leaves it null.
		/// </summary>
		private string accountName;
		private const string AzureADClientBaseUrl = "https://graph.microsoft.com";
		private const string AzureADClientApiVersion = "v1.0";
		private const string AuthorityUriTemplate = "https://login.microsoftonline.com/{0}";
		private const string ProvisioningStatusDisabled = "Disabled";
		/// <summary>
		/// CreateUserAccount tries generated password lengths from this minimum up to the maximum,
		/// one attempt per length, so at most three create requests are sent.
		/// </summary>
		private const int GeneratedPwdMinLength = 8;
		private const int GeneratedPwdMaxLength = 10;

		public GraphO365Api(
			NetworkCredential credential,
			CreateO365ApiOptions options
		) : base(O365ApiTracerFactory.GetInstance())
		{
			// The user name must be a UPN with a domain part, because that domain becomes the
			// tenant part of the ADAL authority URI.
			PrincipalCracker cracker = new PrincipalCracker(credential.UserName);
			if (cracker.Style != PrincipalStyle.Upn || String.IsNullOrEmpty(cracker.Domain))
			{
				throw new ArgumentException(Office365Strings.ErrorUsernameFormat);
			}
			AuthenticationContext context = new AuthenticationContext(
				String.Format(
					CultureInfo.InvariantCulture,
					AuthorityUriTemplate,
					cracker.Domain
				)
			);
			// With IgnoreCredentialCache, cached tokens whose displayable id matches the user name
			// (case-insensitively) are deleted, so the silent token lookup finds no cached entry
			// for this user.
			if ((options & CreateO365ApiOptions.IgnoreCredentialCache) != 0)
			{
				foreach (TokenCacheItem item in context.TokenCache.ReadItems())
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(
						item.DisplayableId,
						credential.UserName))
					{
						context.TokenCache.DeleteItem(item);
					}
				}
			}

			// The provider's CreateAccessTokenAsync runs for each outgoing Graph request and sets
			// the bearer header on it.
			AccessTokenProvider provider = new AccessTokenProvider(
				context,
				credential
			);
			adClient = new GraphServiceClient(
				AzureADClientBaseUrl + '/' + AzureADClientApiVersion,
				new DelegateAuthenticationProvider(
					provider.CreateAccessTokenAsync
				)
			);
			accountName = credential.UserName;
		}

		/// <summary>
		/// Takes an already configured client and tracer; accountName is not set on this path.
		/// </summary>
		public GraphO365Api(
			IGraphServiceClient adClient,
			ITracer tracer
		) : base(tracer)
		{
			this.adClient = adClient;
		}

		public override O365AccountInfo GetUserAccountByObjectId(
			Guid objectId
		)
		{
			// Graph addresses users by id or UPN in the path, so the GUID is formatted in the
			// hyphenated "D" form.
			string userId = ConvertObjectIdToString(objectId);
			return CreateAccountInfo(adClient.Users[userId]);
		}

		public override O365AccountInfo GetUserAccountByUpn(
			string userPrincipalName
		)
		{
			// The UPN goes straight into the user path; a missing user yields null through the
			// NotFound handling in CreateAccountInfo.
			return CreateAccountInfo(adClient.Users[userPrincipalName]);
		}

		public override O365AccountInfo GetUserAccountByEmail(
			string email
		)
		{
			// Single quotes are doubled so the address can sit inside the quoted OData literal of
			// the $filter, e.g. o'neil@x becomes o''neil@x.
			string emailCorrect = EncodeFilterLiteral(email);

			List<Option> options = new List<Option>();
			AddSelectOptionForGetUserRequest(options);
			QueryOption filterOption = new QueryOption(
				"$filter",
				"mail eq '" + emailCorrect + "'"
			);
			options.Add(filterOption);

			// The trace message describes a separate request built from the same options; the
			// request that actually runs is created inside the try block.
			TraceRecord traceRecord = new TraceRecord(
				new RequestTraceMessage(adClient.Users.Request(options))
			);
			User user;
			O365AccountInfo accountInfo;
			try
			{
				IGraphServiceUsersCollectionPage results = adClient.Users.Request(options).GetAsync().Result;
				traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
				// Anything other than exactly one match, whether zero or several users with the
				// same mail, returns null; the finally block still writes the trace record.
				if (results.CurrentPage.Count != 1)
				{
					return null;
				}
				user = results.CurrentPage[0];
				accountInfo = CreateAccountInfo(user);
			}
			catch (Exception ex)
			{
				SetErrorToTraceRecord(traceRecord, ex);
				throw CreateO365Exception(ex);
			}
			finally
			{
				Tracer.WriteRecord(traceRecord);
			}

			// Licenses are loaded with their own traced request after the user lookup's record is
			// written; FetchUserLicenses raises its own converted exceptions.
			FetchUserLicenses(user, accountInfo);

			return accountInfo;
		}

		public override NewO365UserAccountInfo CreateUserAccount(
			CreateO365UserAccountProperties properties
		)
		{
			User newUser = new User();
			newUser.DisplayName = properties.DisplayName;
			newUser.OnPremisesImmutableId = properties.ImmutableId;
			newUser.UserPrincipalName = properties.UserPrincipalName;
			// A null location leaves UsageLocation unset instead of sending an empty value.
			if (properties.Location != null)
			{
				newUser.UsageLocation = properties.Location;
			}
			// A blocked sign-in maps to AccountEnabled false; when the caller gives no value, the
			// account is created enabled.
			if (properties.SignInBlocked.HasValue)
			{
				newUser.AccountEnabled = !properties.SignInBlocked.Value;
			}
			else
			{
				newUser.AccountEnabled = true;
			}
			newUser.MailNickname = ExtractMailNickname(
				properties.UserPrincipalName
			);

			string password = null;
			Guid userGuid = Guid.Empty;
			// Each attempt sets a fresh PasswordProfile with a password of length i. A successful
			// create breaks out with the new id. A BadRequest with a valid UPN moves on to the
			// next length, and any other failure throws.
			for (int i = GeneratedPwdMinLength; i <= GeneratedPwdMaxLength; i++)
			{
				password = GeneratePassword(i);
				newUser.PasswordProfile = new PasswordProfile();
				newUser.PasswordProfile.Password = password;

				IGraphServiceUsersCollectionRequest request = adClient.Users.Request();
				TraceRecord traceRecord = new TraceRecord(
					new RequestTraceMessage(request, newUser)
				);
				try
				{
					User user = request.AddAsync(newUser).Result;
					traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
					// Graph returns the object id as a string; it is parsed into the Guid reported
					// back with the generated password.
					userGuid = new Guid(user.Id);
					break;
				}
				catch (Exception ex)
				{
					SetErrorToTraceRecord(traceRecord, ex);

					ServiceException serviceException = ExtractSourceException(ex) as ServiceException;
					if (serviceException != null &&
						serviceException.StatusCode == HttpStatusCode.BadRequest)
					{
						// The UPN is checked only after a BadRequest, so the caller gets a message
						// about invalid characters in the UPN instead of the raw service text.
						if (!IsUserPrincipalNameValid(properties.UserPrincipalName))
						{
							throw new O365Exception(
								String.Format(CultureInfo.CurrentCulture,
								Office365Strings.ErrorPropertyHasInvalidCharsTemplate,
								PropertyNameHelper.GetDisplayName("userPrincipalName", "user"))
								);
						}
						else if (i < GeneratedPwdMaxLength)
						{
							continue;
						}
					}

					throw CreateO365Exception(ex);
				}
				finally
				{
					Tracer.WriteRecord(traceRecord);
				}
			}

			// The loop either breaks after success or throws, so userGuid and password here come
			// from the attempt that succeeded.
			return new NewO365UserAccountInfo(userGuid, password);
		}

		public override void UpdateUserAccount(
			Guid objectId,
			UpdateO365UserAccountProperties properties
		)
		{
			// Only the properties the caller supplied are set on this User object before the PATCH
			// is sent.
			User updatedUser = new User();
			if (properties.Location != null)
			{
				updatedUser.UsageLocation = properties.Location;
			}
			if (properties.SignInBlocked.HasValue)
			{
				updatedUser.AccountEnabled = !properties.SignInBlocked.Value;
			}

			string userId = ConvertObjectIdToString(objectId);
			IUserRequest request = adClient.Users[userId].Request();
			TraceRecord traceRecord = new TraceRecord(
				new RequestTraceMessage(request, updatedUser)
			);
			try
			{
				request.UpdateAsync(updatedUser).Wait();
				traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
			}
			catch (Exception ex)
			{
				SetErrorToTraceRecord(traceRecord, ex);
				throw CreateO365Exception(ex);
			}
			finally
			{
				Tracer.WriteRecord(traceRecord);
			}
		}

		public override void SetUserAccountPassword(
			Guid objectId,
			string newPassword
		)
		{
			User updatedUser = new User();
			PasswordProfile profile = new PasswordProfile();
			profile.Password = newPassword;
			// The new password is applied without forcing a change at the next sign-in.
			profile.ForceChangePasswordNextSignIn = false;
			updatedUser.PasswordProfile = profile;

			string userId = ConvertObjectIdToString(objectId);
			IUserRequest request = adClient.Users[userId].Request();
			TraceRecord traceRecord = new TraceRecord(
				new RequestTraceMessage(request, updatedUser)
			);
			try
			{
				request.UpdateAsync(updatedUser).Wait();
				traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
			}
			catch (Exception ex)
			{
				SetErrorToTraceRecord(traceRecord, ex);
				throw CreateO365Exception(ex);
			}
			finally
			{
				Tracer.WriteRecord(traceRecord);
			}
		}

		public override void SetUserAccountLicenses(
			Guid objectId,
			IList<O365LicenseAssignmentModification> licenseModifications
		)
		{
			// Despite its name, this list collects the licenses to assign (the addLicenses
			// argument of AssignLicense); removeSkus collects SKU ids to unassign.
			List<AssignedLicense> removeLicenses = new List<AssignedLicense>();
			List<Guid> removeSkus = new List<Guid>();
			// The service-name-to-plan-id map costs a subscribedSkus query, so it is loaded
			// lazily, at most once per call, and is shared with the error path below.
			Dictionary<string, Guid> serviceName2Guid = null;
			foreach (O365LicenseAssignmentModification mod in licenseModifications)
			{
				// A modification with no IsBeingAssigned value means no change for that SKU and is
				// skipped.
				if (!mod.IsBeingAssigned.HasValue)
				{
					continue;
				}
				if (mod.IsBeingAssigned.Value)
				{
					AssignedLicense license = new AssignedLicense();
					license.SkuId = mod.Sku.SkuId;

					List<Guid> disabledServicePlans = new List<Guid>();
					// Disabled services are translated from service names to plan GUIDs; a name
					// missing from the tenant's subscribed plans is dropped without an error.
					foreach (AdmO365Service service in mod.Sku.Services)
					{
						if (!service.Enabled)
						{
							if (serviceName2Guid == null)
							{
								serviceName2Guid = GetServiceName2GuidMap();
							}
							Guid guid;
							if (serviceName2Guid.TryGetValue(service.ServiceName, out guid))
							{
								disabledServicePlans.Add(guid);
							}
						}
					}
					if (disabledServicePlans.Count > 0)
					{
						license.DisabledPlans = disabledServicePlans;
					}

					removeLicenses.Add(license);
				}
				else if (mod.IsBeingAssigned.Value != mod.IsAssigned)
				{
					removeSkus.Add(mod.Sku.SkuId);
				}
			}
			// When nothing needs to change, no request is sent and no trace record is written.
			if (removeLicenses.Count == 0 && removeSkus.Count == 0)
			{
				return;
			}

			string userId = ConvertObjectIdToString(objectId);
			IUserAssignLicenseRequest request = adClient.Users[userId]
				.AssignLicense(removeLicenses, removeSkus)
				.Request();
			TraceRecord traceRecord = new TraceRecord(
				new RequestTraceMessage(request, request.RequestBody)
			);
			try
			{
				request.PostAsync().Wait();
				traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
			}
			catch (Exception ex)
			{
				SetErrorToTraceRecord(traceRecord, ex);

				// Microsoft Graph API only offers a textual message.
				// Try to exract some information from this message.
				ServiceException serviceException = ExtractSourceException(ex) as ServiceException;
				if (serviceException != null &&
					serviceException.StatusCode == HttpStatusCode.BadRequest)
				{
					string message;
					if (serviceException.Error != null &&
						!String.IsNullOrEmpty(serviceException.Error.Message))
					{
						message = serviceException.Error.Message;
					}
					else
					{
						message = serviceException.Message;
					}

					if (serviceName2Guid == null)
					{
						serviceName2Guid = GetServiceName2GuidMap();
					}
					StringBuilder sb = new StringBuilder(message);
					foreach (KeyValuePair<string, Guid> pair in serviceName2Guid)
					{
						string guidStr = pair.Value.ToString("D", CultureInfo.InvariantCulture);
						string displayName = ServiceDisplayNameProvider.GetServiceDisplayName(pair.Key);
						sb.Replace(guidStr, displayName);
					}
					foreach (O365LicenseAssignmentModification mod in licenseModifications)
					{
						if (!mod.IsBeingAssigned.HasValue)
						{
							continue;
						}
						string guidStr = mod.Sku.SkuId.ToString("D", CultureInfo.InvariantCulture);
						sb.Replace(guidStr, mod.Sku.DisplayName);
					}

					// The rewritten message is thrown with ex.InnerException; for an exception
					// unwrapped from Result or Wait, that is the Graph exception itself.
					throw new O365Exception(
						sb.ToString(),
						ex.InnerException
					);
				}

				throw CreateO365Exception(ex);
			}
			finally
			{
				Tracer.WriteRecord(traceRecord);
			}
		}

		public override O365Tenant GetTenantInfo()
		{
			IGraphServiceOrganizationCollectionRequest request = adClient.Organization.Request();
			TraceRecord traceRecord = new TraceRecord(
				new RequestTraceMessage(request)
			);
			IGraphServiceOrganizationCollectionPage result;
			try
			{
				// The organization collection is read as a single page; only its first entry is
				// used.
				result = request.GetAsync().Result;
				traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
			}
			catch (Exception ex)
			{
				SetErrorToTraceRecord(traceRecord, ex);
				throw CreateO365Exception(ex);
			}
			finally
			{
				Tracer.WriteRecord(traceRecord);
			}

			if (result.Count == 0)
			{
				throw new O365Exception(
					Office365Strings.ErrorLoadTenantNoCompanyInfo
				);
			}
			Organization companyInfo = result[0];

			// The organization id is the tenant GUID. The SKUs come from a second traced request,
			// while the domains are built from the same organization object without another call.
			Guid tenantGuid = new Guid(companyInfo.Id);
			string tenantName = GetTenantNameSafe(companyInfo.DisplayName);
			AdmO365TenantCompanyInfo admCompanyInfo = CreateCompanyInfo(companyInfo);
			List<O365Sku> skuList = FetchSubscribedSkus();
			List<O365Domain> domains = CreateDomains(companyInfo);

			// Only the tenant id, name, company info, SKU list and domains are filled; the other
			// arguments are passed as null, -1 or false.
			return new O365Tenant(
				tenantGuid,
				tenantName,
				null,
				admCompanyInfo,
				-1,
				false,
				false,
				false,
				null,
				skuList,
				domains,
				null,
				null,
				null,
				null
			);
		}

		public override bool DoesUserAccountHasManagementRights(string userPrincipalName)
		{
			// Lists the user's memberOf entries; the visitor then pages through them looking for
			// directory role templates.
			IUserMemberOfCollectionWithReferencesRequest request = 
				adClient.Users[userPrincipalName].MemberOf.Request();
			TraceRecord traceRecord = new TraceRecord(
				new RequestTraceMessage(request)
			);
			IUserMemberOfCollectionWithReferencesPage result;
			try
			{
				result = request.GetAsync().Result;
				traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
			}
			catch (Exception ex)
			{
				SetErrorToTraceRecord(traceRecord, ex);
				throw CreateO365Exception(ex);
			}
			finally
			{
				Tracer.WriteRecord(traceRecord);
			}

			// The visitor may stop paging early once it has found enough roles.
			DoesUserAccountHasManagementRightsVisitor visitor = 
				new DoesUserAccountHasManagementRightsVisitor(this);
			visitor.VisitAll(result);
			return visitor.Result;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the HTTP provider of the Graph client is disposed, and only on the explicit
				// disposing path.
				adClient.HttpProvider.Dispose();
			}

			base.Dispose(disposing);
		}

		private O365AccountInfo CreateAccountInfo(IUserRequestBuilder requestBuilder)
		{
			List<Option> options = new List<Option>();
			AddSelectOptionForGetUserRequest(options);
			// The $select options limit the response to the fields CreateAccountInfo(User) reads.
			IUserRequest request = requestBuilder.Request(options);
			TraceRecord traceRecord = new TraceRecord(
				new RequestTraceMessage(request)
			);
			User user;
			O365AccountInfo accountInfo;
			try
			{
				user = request.GetAsync().Result;
				// The conversion runs inside the try block, so a malformed id from the service is
				// traced and converted like a request failure.
				accountInfo = CreateAccountInfo(user);
				traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
			}
			catch (Exception ex)
			{
				SetErrorToTraceRecord(traceRecord, ex);

				ServiceException serviceException = ExtractSourceException(ex) as ServiceException;
				// A NotFound from Graph means the user does not exist, and null is returned; the
				// finally block still writes the trace record.
				if (serviceException != null && 
					serviceException.StatusCode == HttpStatusCode.NotFound)
				{
					return null;
				}

				throw CreateO365Exception(ex);
			}
			finally
			{
				Tracer.WriteRecord(traceRecord);
			}

			FetchUserLicenses(user, accountInfo);

			return accountInfo;
		}

		private static void AddSelectOptionForGetUserRequest(List<Option> container)
		{
			// These fields match exactly what CreateAccountInfo(User) maps; other user properties
			// stay null in the response.
			QueryOption selectOption = new QueryOption(
				"$select",
					"id,userPrincipalName,accountEnabled,usageLocation," +
					"onPremisesLastSyncDateTime,onPremisesImmutableId"
			);
			container.Add(selectOption);
		}

		private static O365AccountInfo CreateAccountInfo(User user)
		{
			// A missing AccountEnabled value counts as sign-in not allowed, so the account is
			// reported as blocked.
			bool signInAllowed = user.AccountEnabled.HasValue && user.AccountEnabled.Value;
			DateTime? lastDirSync = null;
			if (user.OnPremisesLastSyncDateTime.HasValue)
			{
				// The offset timestamp is converted to a UTC DateTime.
				lastDirSync = user.OnPremisesLastSyncDateTime.Value.UtcDateTime;
			}
			O365AccountInfo accountInfo = new O365AccountInfo(
				user.UserPrincipalName,
				new Guid(user.Id),
				user.UsageLocation,
				!signInAllowed,
				user.OnPremisesImmutableId,
				lastDirSync
				);
			return accountInfo;
		}

		private void FetchUserLicenses(User user, O365AccountInfo accountInfo)
		{
			// Licenses come from the user's licenseDetails collection, addressed by the Graph id
			// of the already loaded user.
			var request = adClient.Users[user.Id].LicenseDetails.Request();
			TraceRecord traceRecord = new TraceRecord(
				new RequestTraceMessage(request)
			);
			IUserLicenseDetailsCollectionPage result;
			try
			{
				result = request.GetAsync().Result;
				traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
			}
			catch (Exception ex)
			{
				SetErrorToTraceRecord(traceRecord, ex);
				throw CreateO365Exception(ex);
			}
			finally
			{
				Tracer.WriteRecord(traceRecord);
			}

			// The visitor appends to accountInfo.Licenses in place across all result pages.
			AddLicensesVisitor visitor = new AddLicensesVisitor(
				accountInfo.Licenses,
				this
			);
			visitor.VisitAll(result);
		}

		private static string GeneratePassword(int length)
		{
			// The minimum and maximum lengths are equal, so the password has exactly the requested
			// length, drawn from the given upper-case, lower-case, symbol and digit character
			// sets.
			return PasswordGenerator.Generate(
				length,
				length,
				"ABCDEFGHJKLMNPQRSTWXYZ",
				"abcdefgijkmnopqrstwxyz",
				"@#$%^&*-_",
				"23456789",
				null
			);
		}

		private Dictionary<string, Guid> GetServiceName2GuidMap()
		{
			// The first page is requested without a trace record; following pages are traced by
			// the visitor. Any failure is converted to O365Exception.
			try
			{
				var visitor = new CollectSubscribedServicesVisitor(this);
				visitor.VisitAll(adClient.SubscribedSkus.Request().GetAsync().Result);
				return visitor.Result;
			}
			catch (Exception ex)
			{
				throw CreateO365Exception(ex);
			}
		}

		private static AdmO365TenantCompanyInfo CreateCompanyInfo(Organization organization)
		{
			AdmO365TenantCompanyInfo admCompanyInfo = new AdmO365TenantCompanyInfo();
			admCompanyInfo.City = organization.City;
			admCompanyInfo.Country = organization.Country;
			admCompanyInfo.CountryLetterCode = organization.CountryLetterCode;
			// Nullable organization values are copied only when present, so the company-info
			// defaults are kept otherwise.
			if (organization.OnPremisesSyncEnabled.HasValue)
			{
				admCompanyInfo.DirectorySynchronizationEnabled = organization.OnPremisesSyncEnabled.Value;
			}
			if (organization.OnPremisesLastSyncDateTime.HasValue)
			{
				admCompanyInfo.LastDirSyncTime = organization.OnPremisesLastSyncDateTime.Value.UtcDateTime;
			}
			if (organization.MarketingNotificationEmails != null)
			{
				admCompanyInfo.MarketingNotificationEmails = 
					new List<string>(organization.MarketingNotificationEmails).ToArray();
			}
			admCompanyInfo.OrganizationName = organization.DisplayName;
			admCompanyInfo.PostalCode = organization.PostalCode;
			admCompanyInfo.PreferredLanguage = organization.PreferredLanguage;
			admCompanyInfo.State = organization.State;
			admCompanyInfo.Street = organization.Street;
			if (organization.TechnicalNotificationMails != null)
			{
				admCompanyInfo.TechnicalNotificationEmails =
					new List<string>(organization.TechnicalNotificationMails).ToArray();
			}
			if (organization.BusinessPhones != null)
			{
				// Only the first business phone is kept; an empty list gives null.
				admCompanyInfo.TelephoneNumber = 
					System.Linq.Enumerable.FirstOrDefault(organization.BusinessPhones);
			}

			return admCompanyInfo;
		}

		private List<O365Sku> FetchSubscribedSkus()
		{
			IGraphServiceSubscribedSkusCollectionRequest request = adClient.SubscribedSkus.Request();
			TraceRecord traceRecord = new TraceRecord(
				new RequestTraceMessage(request)
			);
			IGraphServiceSubscribedSkusCollectionPage result;
			try
			{
				result = request.GetAsync().Result;
				traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
			}
			catch (Exception ex)
			{
				SetErrorToTraceRecord(traceRecord, ex);
				throw CreateO365Exception(ex);
			}
			finally
			{
				Tracer.WriteRecord(traceRecord);
			}

			CollectSubscribedSkusVisitor visitor = new CollectSubscribedSkusVisitor(this);
			visitor.VisitAll(result);
			return visitor.Skus;
		}

		private List<O365Domain> CreateDomains(Organization organization)
		{
			try
			{
				List<O365Domain> domains = new List<O365Domain>();
				if (organization.VerifiedDomains != null)
				{
					// Only verified domains are listed, each with status Verified; a missing
					// IsDefault counts as not default.
					foreach (VerifiedDomain domain in organization.VerifiedDomains)
					{
						bool isDefault = false;
						if (domain.IsDefault.HasValue)
						{
							isDefault = domain.IsDefault.Value;
						}
						O365Domain d = new O365Domain(domain.Name, isDefault, O365DomainStatus.Verified);
						domains.Add(d);
					}
				}
				return domains;
			}
			catch (Exception ex)
			{
				throw CreateO365Exception(ex);
			}
		}

		private static string EncodeFilterLiteral(string val)
		{
			// Doubles every single quote, the OData escape for a quote inside a string literal;
			// other characters are copied unchanged.
			StringBuilder builder = new StringBuilder(val.Length);
			foreach (char ch in val)
			{
				if (ch == '\'')
				{
					builder.Append('\'');
				}
				builder.Append(ch);
			}
			return builder.ToString();
		}

		private O365Exception CreateO365Exception(
			Exception origE
		)
		{
			// The conversion order is: a Graph error with a non-empty message; then an ADAL error,
			// wrapped as an invalid-credential exception with a friendlier text; then the bare
			// message of the unwrapped exception.
			Exception sourceE = ExtractSourceException(origE);
			ServiceException gse = sourceE as ServiceException;
			if (gse != null && gse.Error != null &&
				!String.IsNullOrEmpty(gse.Error.Message))
			{
				return new O365Exception(gse.Error.Message);
			}
			else
			{
				AdalException ade = sourceE as AdalException;
				if (ade != null)
				{
					string msg = GetInvalidCredentialExceptionMessage(ade);
					return new O365InvalidCredentialException(
						String.Format(
							CultureInfo.CurrentCulture,
							Office365Strings.ErrorConnectOffice365Template,
							msg
						)
					);
				}
				else
				{
					return new O365Exception(sourceE.Message);
				}
			}
		}

		private string GetInvalidCredentialExceptionMessage(AdalException origE)
		{
			// ADAL error codes are compared case-insensitively; the multi-factor message names the
			// account from accountName.
			if (StringComparer.OrdinalIgnoreCase.Equals(origE.ErrorCode, "unknown_user_type"))
			{
				return Office365Strings.ErrorUsernameOrPwdIncorrect;
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(origE.ErrorCode, "interaction_required"))
			{
				return String.Format(
					CultureInfo.CurrentCulture,
					Office365Strings.ErrorUseAccountWithMfaTemplate,
					accountName
				);
			}

			AdalServiceException ase = origE as AdalServiceException;
			// Service error codes are checked in order, and the first listed code wins; when none
			// is recognized, the ADAL message is returned unchanged.
			if (ase != null && ase.ServiceErrorCodes != null)
			{
				foreach (string errorCode in ase.ServiceErrorCodes)
				{
					if (StringComparer.Ordinal.Equals(errorCode, "50126") ||
						StringComparer.Ordinal.Equals(errorCode, "50034"))
					{
						return Office365Strings.ErrorUsernameOrPwdIncorrect;
					}
					if (StringComparer.Ordinal.Equals(errorCode, "50053"))
					{
						return Office365Strings.ErrorAccountIsLocked;
					}
					if (StringComparer.Ordinal.Equals(errorCode, "50055"))
					{
						return Office365Strings.ErrorPwdExpired;
					}
					if (StringComparer.Ordinal.Equals(errorCode, "50057"))
					{
						return Office365Strings.ErrorAccountIsDisabled;
					}
				}
			}

			return origE.Message;
		}

		private static Exception ExtractSourceException(Exception e)
		{
			// Calls made through Result or Wait wrap failures in AggregateException. Only one
			// level is unwrapped, preferring InnerException and then the first of InnerExceptions.
			AggregateException ae = e as AggregateException;
			if (ae == null) { return e; }
			if (ae.InnerException != null) { return ae.InnerException; }
			if (ae.InnerExceptions.Count > 0) { return ae.InnerExceptions[0]; }
			return ae;
		}

		private static string ConvertObjectIdToString(Guid objectId)
		{
			return objectId.ToString("D", CultureInfo.InvariantCulture);
		}

		private static string ExtractMailNickname(string userPrincipalName)
		{
			// Copies characters up to the first '@'; a UPN without '@' is returned whole.
			StringBuilder mailNickname = new StringBuilder(userPrincipalName.Length);
			for (int i = 0; i < userPrincipalName.Length; i++)
			{
				char ch = userPrincipalName[i];
				if (ch == '@')
				{
					break;
				}
				mailNickname.Append(ch);
			}
			return mailNickname.ToString();
		}

		private static bool IsUserPrincipalNameValid(string userPrincipalName)
		{
			// A UPN passes when it has exactly one '@', neither first nor last, and otherwise only
			// ASCII letters, digits, '_', '-', apostrophe and '.'. E.g. ab@c passes, while a.@b
			// and @ab fail.
			bool atFound = false;
			for (int pos = 0; pos < userPrincipalName.Length; pos++)
			{
				char ch = userPrincipalName[pos];
				if (ch == '@')
				{
					if (atFound)
					{
						return false;
					}
					if (pos == 0 || pos == userPrincipalName.Length - 1)
					{
						return false;
					}
					atFound = true;
				}
				else if (!('A' <= ch && ch <= 'Z') &&
						 !('a' <= ch && ch <= 'z') &&
						 !('0' <= ch && ch <= '9') &&
						 ch != '_' && ch != '-' && ch != '\'')
				{
					if (ch == '.')
					{
						// A dot may not start or end the name or sit directly before the '@'; the
						// end check also keeps pos + 1 within the string.
						if (pos == 0 || pos == userPrincipalName.Length - 1)
						{
							return false;
						}
						if (userPrincipalName[pos + 1] == '@')
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			}
			if (!atFound)
			{
				return false;
			}
			return true;
		}

		private static void SetErrorToTraceRecord(
			TraceRecord traceRecord,
			Exception exception
		)
		{
			Exception sourceException = ExtractSourceException(exception);
			// The full ToString of the unwrapped exception, stack trace included, becomes the
			// record's result text.
			traceRecord.SetResult(sourceException.ToString());
		}

		/// <summary>
		/// Walks a Graph paged collection. Subclasses decide per item whether to continue and fetch
		/// the next page, returning null when there is none.
		/// </summary>
		private abstract class PagedCollectionVisitor<TCollection, TItem>
			where TCollection : ICollectionPage<TItem>
		{
			protected GraphO365Api Api;

			protected PagedCollectionVisitor(GraphO365Api api)
			{
				Api = api;
			}

			public void VisitAll(TCollection collection)
			{
				// A Visit returning false ends both the item loop and the page loop, so no further
				// pages are requested.
				for (TCollection page = collection; page != null; page = GetNextPage(page))
				{
					bool cont = true;
					foreach (TItem item in page.CurrentPage)
					{
						cont = Visit(item);
						if (!cont)
						{
							break;
						}
					}
					if (!cont)
					{
						break;
					}
				}
			}

			protected abstract bool Visit(TItem item);

			protected abstract TCollection GetNextPage(TCollection collection);
		}

		private class AddLicensesVisitor : PagedCollectionVisitor<IUserLicenseDetailsCollectionPage, LicenseDetails>
		{
			private IList<O365UserLicense> licenses;

			public AddLicensesVisitor(
				IList<O365UserLicense> licenses,
				GraphO365Api api)
				: base(api)
			{
				this.licenses = licenses;
			}

			protected override bool Visit(LicenseDetails item)
			{
				List<AdmO365Service> serviceList = new List<AdmO365Service>();
				foreach (var plan in item.ServicePlans)
				{
					// A plan counts as enabled unless its provisioning status is exactly
					// "Disabled" (case-sensitive); a null status therefore counts as enabled.
					bool enabled = !StringComparer.Ordinal.Equals(
						plan.ProvisioningStatus,
						ProvisioningStatusDisabled
					);
					AdmO365Service service = new AdmO365Service(plan.ServicePlanName, enabled, false);
					serviceList.Add(service);
				}
				O365UserLicense license = new O365UserLicense(item.SkuPartNumber, serviceList);
				licenses.Add(license);
				return true;
			}

			protected override IUserLicenseDetailsCollectionPage GetNextPage(IUserLicenseDetailsCollectionPage collection)
			{
				// No NextPageRequest means the last page was reached; the null return ends
				// VisitAll.
				if (collection.NextPageRequest == null)
				{
					return null;
				}
				TraceRecord traceRecord = new TraceRecord(
					new RequestTraceMessage(collection.NextPageRequest)
				);
				try
				{
					IUserLicenseDetailsCollectionPage next = collection.NextPageRequest.GetAsync().Result;
					traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
					return next;
				}
				catch (Exception ex)
				{
					SetErrorToTraceRecord(traceRecord, ex);
					throw Api.CreateO365Exception(ex);
				}
				finally
				{
					Api.Tracer.WriteRecord(traceRecord);
				}
			}
		}

		private class CollectSubscribedSkusVisitor :
			PagedCollectionVisitor<
				IGraphServiceSubscribedSkusCollectionPage,
				SubscribedSku>
		{
			private List<O365Sku> skus = new List<O365Sku>();

			public CollectSubscribedSkusVisitor(GraphO365Api api)
				: base(api)
			{
			}

			protected override bool Visit(SubscribedSku item)
			{
				// SKUs that do not apply to users are skipped, and so are plans that O365Api marks
				// as ignored.
				if (!StringComparer.OrdinalIgnoreCase.Equals(
					item.AppliesTo, "User"))
				{
					return true;
				}

				IList<AdmO365Service> services;
				if (item.ServicePlans != null)
				{
					services = new List<AdmO365Service>();
					foreach (ServicePlanInfo plan in item.ServicePlans)
					{
						if (!O365Api.ShouldServiceBeIgnored(plan.ServicePlanName))
						{
							// Each kept plan is added as enabled; the third argument is true when
							// the plan itself does not apply to users.
							AdmO365Service service = new AdmO365Service(
								plan.ServicePlanName,
								true,
								!StringComparer.OrdinalIgnoreCase.Equals(
									plan.AppliesTo,
									"User"
								)
							);
							services.Add(service);
						}
					}
				}
				else
				{
					services = new AdmO365Service[0];
				}

				// Total units are enabled plus warning prepaid units, and consumption is capped at
				// that total. E.g. 20 enabled, 5 warning and 30 consumed give 25 of 25.
				int unitsTotal = 0;
				if (item.PrepaidUnits.Enabled.HasValue)
				{
					unitsTotal += item.PrepaidUnits.Enabled.Value;
				}
				if (item.PrepaidUnits.Warning.HasValue)
				{
					unitsTotal += item.PrepaidUnits.Warning.Value;
				}
				int unitsConsumed = 0;
				if (item.ConsumedUnits.HasValue)
				{
					unitsConsumed = item.ConsumedUnits.Value;
				}

				if (unitsConsumed > unitsTotal)
				{
					unitsConsumed = unitsTotal;
				}

				// A SKU without an id cannot be matched in later license calls and is skipped.
				if (!item.SkuId.HasValue)
				{
					return true;
				}

				O365Sku sku = new O365Sku(
					item.SkuId.Value,
					String.Empty,
					item.SkuPartNumber,
					unitsTotal,
					unitsConsumed,
					null,
					true,
					services
				);

				skus.Add(sku);
				return true;
			}

			protected override IGraphServiceSubscribedSkusCollectionPage GetNextPage(IGraphServiceSubscribedSkusCollectionPage collection)
			{
				if (collection.NextPageRequest == null)
				{
					return null;
				}
				TraceRecord traceRecord = new TraceRecord(
					new RequestTraceMessage(collection.NextPageRequest)
				);
				try
				{
					IGraphServiceSubscribedSkusCollectionPage next = collection.NextPageRequest.GetAsync().Result;
					traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
					return next;
				}
				catch (Exception ex)
				{
					SetErrorToTraceRecord(traceRecord, ex);
					throw Api.CreateO365Exception(ex);
				}
				finally
				{
					Api.Tracer.WriteRecord(traceRecord);
				}
			}
			
			public List<O365Sku> Skus
			{
				get { return skus; }
			}
		}

		private class CollectSubscribedServicesVisitor :
			PagedCollectionVisitor<
				IGraphServiceSubscribedSkusCollectionPage,
				SubscribedSku>
		{
			/// <summary>
			/// The keys are service plan names compared case-insensitively. The first plan id seen
			/// for a name wins across all SKUs, and plans without an id are left out.
			/// </summary>
			private Dictionary<string, Guid> result = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);

			public CollectSubscribedServicesVisitor(GraphO365Api api)
				: base(api)
			{
			}

			protected override bool Visit(SubscribedSku item)
			{
				if (item.ServicePlans == null)
				{
					return true;
				}

				foreach (ServicePlanInfo plan in item.ServicePlans)
				{
					if (plan.ServicePlanId.HasValue &&
						!result.ContainsKey(plan.ServicePlanName))
					{
						result.Add(
							plan.ServicePlanName,
							plan.ServicePlanId.Value
							);
					}
				}

				return true;
			}

			protected override IGraphServiceSubscribedSkusCollectionPage GetNextPage(IGraphServiceSubscribedSkusCollectionPage collection)
			{
				if (collection.NextPageRequest == null)
				{
					return null;
				}
				TraceRecord traceRecord = new TraceRecord(
					new RequestTraceMessage(collection.NextPageRequest)
				);
				try
				{
					IGraphServiceSubscribedSkusCollectionPage next = collection.NextPageRequest.GetAsync().Result;
					traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
					return next;
				}
				catch (Exception ex)
				{
					SetErrorToTraceRecord(traceRecord, ex);
					throw Api.CreateO365Exception(ex);
				}
				finally
				{
					Api.Tracer.WriteRecord(traceRecord);
				}
			}

			public Dictionary<string, Guid> Result { get { return result; } }
		}

		private class DoesUserAccountHasManagementRightsVisitor :
			PagedCollectionVisitor<
				IUserMemberOfCollectionWithReferencesPage,
				DirectoryObject>
		{
			/// <summary>
			/// The role flags persist across Visit calls and pages, so the two required roles may
			/// appear on different pages.
			/// </summary>
			private bool result;
			private bool isUserAccountAdmin;
			private bool isExchangeAdmin;

			public DoesUserAccountHasManagementRightsVisitor(
				GraphO365Api api
			)
				: base(api)
			{
			}

			protected override bool Visit(DirectoryObject item)
			{
				DirectoryRole role = item as DirectoryRole;
				if (role == null) { return true; }

				Guid roleTemplateId;
				// Membership entries that are not directory roles, or whose template id is not a
				// GUID, are ignored.
				if (!Guid.TryParse(role.RoleTemplateId, out roleTemplateId)) { return true; }

				// A CompanyAdministrator role is enough on its own; holding both the
				// UserAccountAdministrator and the ExchangeServiceAdministrator roles also
				// qualifies. Either case stops the walk.
				if (roleTemplateId == O365RoleIds.CompanyAdministrator)
				{
					result = true;
					return false;
				}
				if (roleTemplateId == O365RoleIds.UserAccountAdministrator)
				{
					isUserAccountAdmin = true;
				}
				if (roleTemplateId == O365RoleIds.ExchangeServiceAdministrator)
				{
					isExchangeAdmin = true;
				}

				if (isExchangeAdmin && isUserAccountAdmin)
				{
					result = true;
					return false;
				}

				return true;
			}

			protected override IUserMemberOfCollectionWithReferencesPage GetNextPage(IUserMemberOfCollectionWithReferencesPage collection)
			{
				if (collection.NextPageRequest == null)
				{
					return null;
				}
				TraceRecord traceRecord = new TraceRecord(
					new RequestTraceMessage(collection.NextPageRequest)
				);
				try
				{
					IUserMemberOfCollectionWithReferencesPage next = collection.NextPageRequest.GetAsync().Result;
					traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
					return next;
				}
				catch (Exception ex)
				{
					SetErrorToTraceRecord(traceRecord, ex);
					throw Api.CreateO365Exception(ex);
				}
				finally
				{
					Api.Tracer.WriteRecord(traceRecord);
				}
			}

			public bool Result
			{
				get { return result; }
			}
		}

		private class AccessTokenProvider
		{
			private AuthenticationContext context;
			private NetworkCredential credential;
			
			public AccessTokenProvider(AuthenticationContext context, NetworkCredential credential)
			{
				this.context = context;
				this.credential = credential;
			}

			public async Task CreateAccessTokenAsync(HttpRequestMessage request)
			{
				// Tokens are requested for the Graph resource under the configured application id,
				// scoped to this user through the displayable id.
				string clientId = O365ConfigurationSettings.Instance.GraphApiAppId;
				AuthenticationResult result;
				try
				{
					result = await context.AcquireTokenSilentAsync(
						AzureADClientBaseUrl,
						clientId,
						new UserIdentifier(
							credential.UserName,
							UserIdentifierType.RequiredDisplayableId
						)
					);
				}
				catch (AdalException ex)
				{
					// The two "silent" failures fall back to a user-name and password request; any
					// other ADAL error propagates to the Graph call and is converted there.
					if (ex.ErrorCode != "failed_to_acquire_token_silently" &&
						ex.ErrorCode != "interaction_required")
					{
						throw;
					}
					result = null;
				}
				if (result == null)
				{
					UserPasswordCredential cred =
						new UserPasswordCredential(credential.UserName, credential.SecurePassword);
					result = await context.AcquireTokenAsync(
						AzureADClientBaseUrl,
						clientId,
						cred
					);
				}
				// The access token is attached as a bearer header to the request that is about to
				// be sent.
				request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", result.AccessToken);
			}
		}

		private class RequestTraceMessage
		{
			private IBaseRequest request;
			private readonly object bodyObject;

			public RequestTraceMessage(IBaseRequest request)
				: this(request, null)
			{ }

			public RequestTraceMessage(IBaseRequest request, object bodyObject)
			{
				this.request = request;
				this.bodyObject = bodyObject;
			}

			/// <summary>
			/// Formats method, URL and query options as name=value pairs joined by '&amp;', then
			/// the serialized body on the next line when one was given.
			/// </summary>
			public override string ToString()
			{
				StringBuilder builder = new StringBuilder();
				builder.Append(request.Method);
				builder.Append(": ");
				builder.Append(request.RequestUrl);
				if (request.QueryOptions.Count > 0)
				{
					builder.Append("?");
					for (int i = 0; i < request.QueryOptions.Count; i++)
					{
						if (i != 0)
						{
							builder.Append("&");
						}
						QueryOption opt = request.QueryOptions[i];
						builder.Append(opt.Name);
						builder.Append("=");
						builder.Append(opt.Value);
					}
				}
				if (bodyObject != null)
				{
					builder.AppendLine();
					// The body is serialized with the client's own serializer, after
					// PrepareBodyObject has masked any password.
					var prepared = PrepareBodyObject(bodyObject);
					builder.Append(request.Client.HttpProvider.Serializer.SerializeObject(prepared));
				}

				return builder.ToString();
			}

			private static object PrepareBodyObject(object bodyObj)
			{
				var user = bodyObj as User;
				if (user == null)
				{
					return bodyObj;
				}
				// Bodies that are not a User, or that carry no password, are serialized as given.
				if (user.PasswordProfile == null || user.PasswordProfile.Password == null)
				{
					return bodyObj;
				}

				// Builds a copy whose password is asterisks of the same length, e.g. an
				// 8-character password becomes "********". Only the fields set by the create and
				// update methods are copied.
				var result = new User();
				var pwdProfile = new PasswordProfile();
				StringBuilder pwd = new StringBuilder(user.PasswordProfile.Password.Length);
				pwd.Append('*', user.PasswordProfile.Password.Length);
				pwdProfile.Password = pwd.ToString();
				result.PasswordProfile = pwdProfile;
				if (user.DisplayName != null)
				{
					result.DisplayName = user.DisplayName;
				}
				if (user.OnPremisesImmutableId != null)
				{
					result.OnPremisesImmutableId = user.OnPremisesImmutableId;
				}
				if (user.UserPrincipalName != null)
				{
					result.UserPrincipalName = user.UserPrincipalName;
				}
				if (user.UsageLocation != null)
				{
					result.UsageLocation = user.UsageLocation;
				}
				if (user.AccountEnabled.HasValue)
				{
					result.AccountEnabled = user.AccountEnabled;
				}
				if (user.MailNickname != null)
				{
					result.MailNickname = user.MailNickname;
				}

				return result;
			}
		}
	}
}
