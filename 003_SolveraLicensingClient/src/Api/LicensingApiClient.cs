
#pragma warning disable 108
#pragma warning disable 114
#pragma warning disable 1591

namespace Solvera.Licensing.Client.Api {
    using System.Runtime.Serialization;
    using System.Threading.Tasks;


    /// <summary>
    /// Every call builds its relative path, lets the base class complete the URL and add the
    /// licensing headers, and reads the new nonce from the response before the body is parsed.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class LicensingApiClient : LicensingApiClientBase, ILicensingApiClient
    {
        /// <summary>
        /// The HttpClient comes from the caller and is never disposed here.
        /// </summary>
        private System.Net.Http.HttpClient _httpClient;
        /// <summary>
        /// The settings are built once, on first use, with thread-safe initialization, and are
        /// shared by every instance.
        /// </summary>
        private static System.Lazy<Newtonsoft.Json.JsonSerializerSettings> _settings = new System.Lazy<Newtonsoft.Json.JsonSerializerSettings>(CreateSerializerSettings, true);

        public LicensingApiClient(LicensingApiOptions configuration, System.Net.Http.HttpClient httpClient) : base(configuration)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// This runs from a static initializer, so UpdateJsonSerializerSettings must be static too.
        /// It gets one chance to adjust the settings before first use.
        /// </summary>
        private static Newtonsoft.Json.JsonSerializerSettings CreateSerializerSettings()
        {
            var settings = new Newtonsoft.Json.JsonSerializerSettings();
            UpdateJsonSerializerSettings(settings);
            return settings;
        }

        protected Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings { get { return _settings.Value; } }

        /// <summary>
        /// When true the body is read as text first, so an error carries the response text.
        /// </summary>
        public bool ReadResponseAsString { get; set; }

        /// <summary>
        /// Every overload without a token passes CancellationToken.None, so those calls cannot be
        /// cancelled.
        /// </summary>
        public virtual System.Threading.Tasks.Task<ActivationStateAndTokenModel> Activate_ActivateAsync(ActivateEntitlementApiRequest model)
        {
            return Activate_ActivateAsync(model, System.Threading.CancellationToken.None);
        }

        public virtual System.Threading.Tasks.Task<ActivationStateAndTokenModel> Activate_ActivateAsync(ActivateEntitlementApiRequest model, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<ActivationStateAndTokenModel>(System.Net.Http.HttpMethod.Post, "activate", model, cancellationToken);
        }

        public virtual System.Threading.Tasks.Task<ActivationStateModel> Activation_GetActivationStateAsync()
        {
            return Activation_GetActivationStateAsync(System.Threading.CancellationToken.None);
        }

        public virtual System.Threading.Tasks.Task<ActivationStateModel> Activation_GetActivationStateAsync(System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<ActivationStateModel>(System.Net.Http.HttpMethod.Get, "activation", null, cancellationToken);
        }

        public virtual System.Threading.Tasks.Task<ActivationStateAndTokenModel> Activation_RefreshAsync()
        {
            return Activation_RefreshAsync(System.Threading.CancellationToken.None);
        }

        public virtual System.Threading.Tasks.Task<ActivationStateAndTokenModel> Activation_RefreshAsync(System.Threading.CancellationToken cancellationToken)
        {
            // There is no body, so the request carries no Content and no Content-Type header.
            return SendAsync<ActivationStateAndTokenModel>(System.Net.Http.HttpMethod.Post, "activation/refresh", null, cancellationToken);
        }

        public virtual System.Threading.Tasks.Task Activation_DeactivateAsync()
        {
            return Activation_DeactivateAsync(System.Threading.CancellationToken.None);
        }

        public virtual System.Threading.Tasks.Task Activation_DeactivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            // The response is read as object and discarded; the task just completes on any 2xx.
            return SendAsync<object>(System.Net.Http.HttpMethod.Post, "activation/deactivate", null, cancellationToken);
        }

        public virtual System.Threading.Tasks.Task<ActivationEntitlementModel> Activation_GetActivationEntitlementAsync()
        {
            return Activation_GetActivationEntitlementAsync(System.Threading.CancellationToken.None);
        }

        public virtual System.Threading.Tasks.Task<ActivationEntitlementModel> Activation_GetActivationEntitlementAsync(System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<ActivationEntitlementModel>(System.Net.Http.HttpMethod.Get, "activation/entitlement", null, cancellationToken);
        }

        public virtual System.Threading.Tasks.Task EventsTracking_TrackEventAsync(TrackEventApiRequest model)
        {
            return EventsTracking_TrackEventAsync(model, System.Threading.CancellationToken.None);
        }

        public virtual System.Threading.Tasks.Task EventsTracking_TrackEventAsync(TrackEventApiRequest model, System.Threading.CancellationToken cancellationToken)
        {
            // TrackEventApiRequest has no properties, so its body serializes as an empty JSON
            // object.
            return SendAsync<object>(System.Net.Http.HttpMethod.Post, "events/track", model, cancellationToken);
        }

        public virtual System.Threading.Tasks.Task<FeatureStateModel> ActivationFeatures_CheckoutFeatureAsync(CheckoutFeatureApiRequest model)
        {
            return ActivationFeatures_CheckoutFeatureAsync(model, System.Threading.CancellationToken.None);
        }

        public virtual System.Threading.Tasks.Task<FeatureStateModel> ActivationFeatures_CheckoutFeatureAsync(CheckoutFeatureApiRequest model, System.Threading.CancellationToken cancellationToken)
        {
            // Amount is a long, not a long?, so it is always sent; an amount never set goes out as
            // 0.
            return SendAsync<FeatureStateModel>(System.Net.Http.HttpMethod.Post, "activation/features/checkout", model, cancellationToken);
        }

        public virtual System.Threading.Tasks.Task<FeatureStateModel> ActivationFeatures_ReturnFeatureAsync(ReturnFeatureApiRequest model)
        {
            return ActivationFeatures_ReturnFeatureAsync(model, System.Threading.CancellationToken.None);
        }

        public virtual System.Threading.Tasks.Task<FeatureStateModel> ActivationFeatures_ReturnFeatureAsync(ReturnFeatureApiRequest model, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<FeatureStateModel>(System.Net.Http.HttpMethod.Post, "activation/features/return", model, cancellationToken);
        }

        public virtual System.Threading.Tasks.Task ActivationFeatures_TrackFeatureUsageAsync(FeatureUsageApiRequest model)
        {
            return ActivationFeatures_TrackFeatureUsageAsync(model, System.Threading.CancellationToken.None);
        }

        public virtual System.Threading.Tasks.Task ActivationFeatures_TrackFeatureUsageAsync(FeatureUsageApiRequest model, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<object>(System.Net.Http.HttpMethod.Post, "activation/features/usage", model, cancellationToken);
        }

        /// <summary>
        /// Sends one request with an optional JSON body; any status outside 2xx throws
        /// LicensingApiException&lt;ApiError&gt; with the error read from the body.
        /// </summary>
        private async System.Threading.Tasks.Task<T> SendAsync<T>(System.Net.Http.HttpMethod method, string path, object body, System.Threading.CancellationToken cancellationToken)
        {
            // The builder starts with the relative path alone; the base class hooks complete it.
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append(path);

            var client_ = _httpClient;
            using (var request_ = new System.Net.Http.HttpRequestMessage())
            {
                // A null body means the request has no Content at all, not an empty JSON body.
                if (body != null)
                {
                    var json_ = Newtonsoft.Json.JsonConvert.SerializeObject(body, JsonSerializerSettings);
                    request_.Content = new System.Net.Http.StringContent(json_, System.Text.Encoding.UTF8, "application/json");
                }
                request_.Method = method;
                request_.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                // The builder hook runs before the Uri is fixed, so any change it makes reaches
                // the request. The string hook then sees the final URL.
                await PrepareRequestAsync(client_, request_, urlBuilder_, cancellationToken).ConfigureAwait(false);

                var url_ = urlBuilder_.ToString();
                // A URL left relative by the hooks needs the HttpClient's BaseAddress. Without
                // one, SendAsync throws before anything is sent.
                request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);

                await PrepareRequestAsync(client_, request_, url_, cancellationToken).ConfigureAwait(false);

                // ResponseHeadersRead returns as soon as the headers arrive. The body has to be
                // read inside this block, because the response is disposed when the block ends.
                using (var response_ = await client_.SendAsync(request_, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    // Content headers are copied after response headers, so a content header
                    // replaces a response header with the same key.
                    var headers_ = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IEnumerable<string>>();
                    foreach (var item_ in response_.Headers)
                        headers_[item_.Key] = item_.Value;
                    if (response_.Content != null && response_.Content.Headers != null)
                    {
                        foreach (var item_ in response_.Content.Headers)
                            headers_[item_.Key] = item_.Value;
                    }

                    // This runs before the status check, so the hook sees error responses as well
                    // as successes, and it runs before the body is read.
                    await ProcessResponseAsync(client_, response_, cancellationToken).ConfigureAwait(false);

                    var status_ = (int)response_.StatusCode;
                    // Any status from 200 to 299 counts as success. A success with an empty body
                    // yields null.
                    if (status_ >= 200 && status_ < 300)
                    {
                        var objectResponse_ = await ReadObjectResponseAsync<T>(response_, headers_, cancellationToken).ConfigureAwait(false);
                        return objectResponse_.Object;
                    }
                    else
                    {
                        // An error body that is not valid JSON throws the plain
                        // LicensingApiException from ReadObjectResponseAsync. In that case the
                        // typed exception carrying ApiError is never thrown.
                        var objectResponse_ = await ReadObjectResponseAsync<ApiError>(response_, headers_, cancellationToken).ConfigureAwait(false);
                        throw new LicensingApiException<ApiError>("A server side error occurred.", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                    }
                }
            }
        }

        /// <summary>
        /// This pairs the parsed object with the raw text; the text is empty whenever the body was
        /// streamed.
        /// </summary>
        protected struct ObjectResponseResult<T>
        {
            public ObjectResponseResult(T responseObject, string responseText)
            {
                this.Object = responseObject;
                this.Text = responseText;
            }

            public T Object { get; }

            public string Text { get; }
        }

        protected virtual async System.Threading.Tasks.Task<ObjectResponseResult<T>> ReadObjectResponseAsync<T>(System.Net.Http.HttpResponseMessage response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.Threading.CancellationToken cancellationToken)
        {
            // A missing response or body gives default(T) with empty text instead of an exception.
            if (response == null || response.Content == null)
            {
                return new ObjectResponseResult<T>(default(T), string.Empty);
            }

            if (ReadResponseAsString)
            {
                // The whole body is loaded into memory so it can be kept for error reports.
                var responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                try
                {
                    var typedBody = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseText, JsonSerializerSettings);
                    return new ObjectResponseResult<T>(typedBody, responseText);
                }
                catch (Newtonsoft.Json.JsonException exception)
                {
                    var message = "Could not deserialize the response body string as " + typeof(T).FullName + ".";
                    // This error keeps the status code and the full body text.
                    throw new LicensingApiException(message, (int)response.StatusCode, responseText, headers, exception);
                }
            }
            else
            {
                try
                {
                    // The body is parsed straight from the stream and not kept anywhere.
                    using (var responseStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var streamReader = new System.IO.StreamReader(responseStream))
                    using (var jsonTextReader = new Newtonsoft.Json.JsonTextReader(streamReader))
                    {
                        var serializer = Newtonsoft.Json.JsonSerializer.Create(JsonSerializerSettings);
                        var typedBody = serializer.Deserialize<T>(jsonTextReader);
                        return new ObjectResponseResult<T>(typedBody, string.Empty);
                    }
                }
                catch (Newtonsoft.Json.JsonException exception)
                {
                    var message = "Could not deserialize the response body stream as " + typeof(T).FullName + ".";
                    // The response text is empty here because the streamed body was not kept.
                    throw new LicensingApiException(message, (int)response.StatusCode, string.Empty, headers, exception);
                }
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class ActivationStateAndTokenModel
    {
        /// <summary>
        /// In all the models below, a field missing from the JSON leaves the property at its
        /// default, and a null property is left out when sending.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("activation", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ActivationStateModel Activation { get; set; }

        [Newtonsoft.Json.JsonProperty("accessToken", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string AccessToken { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class ActivateEntitlementApiRequest
    {
        [Newtonsoft.Json.JsonProperty("activationCredentials", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ActivationCredentialsModel ActivationCredentials { get; set; }

        [Newtonsoft.Json.JsonProperty("productId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ProductId { get; set; }

        [Newtonsoft.Json.JsonProperty("seatId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SeatId { get; set; }

        [Newtonsoft.Json.JsonProperty("seatName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SeatName { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class ActivationCredentialsModel
    {
        [Newtonsoft.Json.JsonProperty("activationCode", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ActivationCode { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class ActivationStateModel
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// This is not nullable, so a response without "mode" reads as Online (0).
        /// </summary>
        [Newtonsoft.Json.JsonProperty("mode", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ActivationMode Mode { get; set; }

        /// <summary>
        /// This is not nullable, so a missing field reads as ActivationCode (0).
        /// </summary>
        [Newtonsoft.Json.JsonProperty("activationMethod", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ActivationMethod ActivationMethod { get; set; }

        [Newtonsoft.Json.JsonProperty("username", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Username { get; set; }

        [Newtonsoft.Json.JsonProperty("leaseExpiry", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? LeaseExpiry { get; set; }

        [Newtonsoft.Json.JsonProperty("productId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ProductId { get; set; }

        [Newtonsoft.Json.JsonProperty("entitlementId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string EntitlementId { get; set; }

        [Newtonsoft.Json.JsonProperty("entitlementExpiryDate", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? EntitlementExpiryDate { get; set; }

        [Newtonsoft.Json.JsonProperty("entitlementConcurrencyMode", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ConcurrencyMode? EntitlementConcurrencyMode { get; set; }

        [Newtonsoft.Json.JsonProperty("seatId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SeatId { get; set; }

        [Newtonsoft.Json.JsonProperty("seatName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SeatName { get; set; }

        [Newtonsoft.Json.JsonProperty("activated", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? Activated { get; set; }

        [Newtonsoft.Json.JsonProperty("lastLease", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? LastLease { get; set; }

        /// <summary>
        /// These stay null when the server omits them; ActivationInfo turns null into an empty
        /// list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("attributes", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<AttributeStateModel> Attributes { get; set; }

        [Newtonsoft.Json.JsonProperty("features", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<FeatureStateModel> Features { get; set; }

        [Newtonsoft.Json.JsonProperty("entitlementGracePeriodExpiry", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? EntitlementGracePeriodExpiry { get; set; }

        /// <summary>
        /// This is nullable, so a missing status stays null instead of reading as Active.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("entitlementStatus", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public EntitlementStatus? EntitlementStatus { get; set; }

        [Newtonsoft.Json.JsonProperty("hasMaintenance", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? HasMaintenance { get; set; }

        [Newtonsoft.Json.JsonProperty("maintenanceExpiryDate", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? MaintenanceExpiryDate { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class ActivationEntitlementModel
    {
        [Newtonsoft.Json.JsonProperty("customerName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string CustomerName { get; set; }

        [Newtonsoft.Json.JsonProperty("customerAccountRefId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string CustomerAccountRefId { get; set; }

        [Newtonsoft.Json.JsonProperty("orderRefId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string OrderRefId { get; set; }

        [Newtonsoft.Json.JsonProperty("offeringName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string OfferingName { get; set; }

        [Newtonsoft.Json.JsonProperty("sku", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Sku { get; set; }

        [Newtonsoft.Json.JsonProperty("productName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ProductName { get; set; }

        [Newtonsoft.Json.JsonProperty("plan", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public PlanModel Plan { get; set; }

        [Newtonsoft.Json.JsonProperty("gracePeriod", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Interval GracePeriod { get; set; }

        [Newtonsoft.Json.JsonProperty("lingerPeriod", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Interval LingerPeriod { get; set; }

        [Newtonsoft.Json.JsonProperty("leasePeriod", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Interval LeasePeriod { get; set; }

        [Newtonsoft.Json.JsonProperty("offlineLeasePeriod", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Interval OfflineLeasePeriod { get; set; }

        [Newtonsoft.Json.JsonProperty("hasMaintenance", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? HasMaintenance { get; set; }

        [Newtonsoft.Json.JsonProperty("maintenanceExpiryDate", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? MaintenanceExpiryDate { get; set; }

        [Newtonsoft.Json.JsonProperty("snapshotDate", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? SnapshotDate { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class AttributeStateModel
    {
        [Newtonsoft.Json.JsonProperty("key", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Key { get; set; }

        /// <summary>
        /// This is not nullable, so a missing type reads as Number (0).
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public AttributeType Type { get; set; }

        [Newtonsoft.Json.JsonProperty("value", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Value { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class FeatureStateModel
    {
        [Newtonsoft.Json.JsonProperty("key", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Key { get; set; }

        /// <summary>
        /// This is not nullable, so a missing type reads as Bool (0).
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public FeatureType Type { get; set; }

        /// <summary>
        /// The counts stay null when omitted, and ActivationFeature keeps them null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("active", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long? Active { get; set; }

        [Newtonsoft.Json.JsonProperty("available", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long? Available { get; set; }

        [Newtonsoft.Json.JsonProperty("total", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long? Total { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class CheckoutFeatureApiRequest
    {
        [Newtonsoft.Json.JsonProperty("key", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Key { get; set; }

        [Newtonsoft.Json.JsonProperty("amount", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long Amount { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class ReturnFeatureApiRequest
    {
        [Newtonsoft.Json.JsonProperty("key", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Key { get; set; }

        [Newtonsoft.Json.JsonProperty("amount", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long Amount { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class FeatureUsageApiRequest
    {
        [Newtonsoft.Json.JsonProperty("key", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Key { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class TrackEventApiRequest
    {
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class PlanModel
    {
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        /// Missing plan fields read as Subscription and Activation, the 0 members of their enums.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("licenseType", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public LicenseType LicenseType { get; set; }

        [Newtonsoft.Json.JsonProperty("licenseStartType", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public LicenseStartType LicenseStartType { get; set; }

        [Newtonsoft.Json.JsonProperty("licenseDuration", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Interval LicenseDuration { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class Interval
    {
        /// <summary>
        /// This is not nullable, so a missing type reads as None (0); Count stays null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public IntervalType Type { get; set; }

        [Newtonsoft.Json.JsonProperty("count", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Count { get; set; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class ApiError
    {
        /// <summary>
        /// Both fields stay null when the error body omits them.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("errorCode", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ErrorCode { get; set; }

        [Newtonsoft.Json.JsonProperty("message", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Message { get; set; }
    }

    /// <summary>
    /// Member names match the OrionLib enums of the same name; EnumMember values are the camelCase
    /// names sent on the wire.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ActivationMode
    {
        [System.Runtime.Serialization.EnumMember(Value = @"online")]
        Online = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"offline")]
        Offline = 1,

    }

    /// <summary>
    /// The 0 member is what a non-nullable field of this type reads when the JSON omits it, so
    /// members must not be renumbered.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ActivationMethod
    {
        [System.Runtime.Serialization.EnumMember(Value = @"activationCode")]
        ActivationCode = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"openIdToken")]
        OpenIdToken = 1,

    }

    /// <summary>
    /// This is used only as a nullable field in the models, so a missing status is null rather than
    /// Active.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum EntitlementStatus
    {
        [System.Runtime.Serialization.EnumMember(Value = @"active")]
        Active = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"gracePeriod")]
        GracePeriod = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"expired")]
        Expired = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"disabled")]
        Disabled = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"exported")]
        Exported = 4,

        [System.Runtime.Serialization.EnumMember(Value = @"created")]
        Created = 5,

        [System.Runtime.Serialization.EnumMember(Value = @"customerDisabled")]
        CustomerDisabled = 6,

    }

    /// <summary>
    /// A missing non-nullable field of this type reads as Number, the 0 member.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum AttributeType
    {
        [System.Runtime.Serialization.EnumMember(Value = @"number")]
        Number = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"date")]
        Date = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"string")]
        String = 2,

    }

    /// <summary>
    /// A missing non-nullable field of this type reads as Bool, the 0 member.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum FeatureType
    {
        [System.Runtime.Serialization.EnumMember(Value = @"bool")]
        Bool = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"consumption")]
        Consumption = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"elementPool")]
        ElementPool = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"floating")]
        Floating = 3,

    }

    /// <summary>
    /// A missing non-nullable field of this type reads as Subscription, the 0 member.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum LicenseType
    {
        [System.Runtime.Serialization.EnumMember(Value = @"subscription")]
        Subscription = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"perpetual")]
        Perpetual = 1,

    }

    /// <summary>
    /// A missing non-nullable field of this type reads as Activation, the 0 member.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum LicenseStartType
    {
        [System.Runtime.Serialization.EnumMember(Value = @"activation")]
        Activation = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"entitlementCreation")]
        EntitlementCreation = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"custom")]
        Custom = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"manualActivation")]
        ManualActivation = 3,

    }

    /// <summary>
    /// A missing non-nullable field of this type reads as None, the 0 member.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum IntervalType
    {
        [System.Runtime.Serialization.EnumMember(Value = @"none")]
        None = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"day")]
        Day = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"week")]
        Week = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"month")]
        Month = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"year")]
        Year = 4,

        [System.Runtime.Serialization.EnumMember(Value = @"hour")]
        Hour = 5,

        [System.Runtime.Serialization.EnumMember(Value = @"minute")]
        Minute = 6,

    }

    /// <summary>
    /// This is used as a nullable field, so a missing mode stays null.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ConcurrencyMode
    {
        [System.Runtime.Serialization.EnumMember(Value = @"nodeLocked")]
        NodeLocked = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"floating")]
        Floating = 1,

    }

    [global::System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class LicensingApiException : System.Exception
    {
        public int StatusCode { get; private set; }

        /// <summary>
        /// This holds the full response text, which is empty when the body was streamed.
        /// </summary>
        public string Response { get; private set; }

        public System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> Headers { get; private set; }

        /// <summary>
        /// The message embeds the status and at most the first 512 characters of the response. A
        /// 2000-character body shows its first 512 in Message, while Response keeps all 2000; a
        /// null response shows as "(null)".
        /// </summary>
        public LicensingApiException(string message, int statusCode, string response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.Exception innerException)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + ((response == null) ? "(null)" : response.Substring(0, response.Length >= 512 ? 512 : response.Length)), innerException)
        {
            StatusCode = statusCode;
            Response = response;
            Headers = headers;
        }

        public override string ToString()
        {
            // The full response text comes before the base exception text.
            return string.Format("HTTP Response: \n\n{0}\n\n{1}", Response, base.ToString());
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class LicensingApiException<TResult> : LicensingApiException
    {
        /// <summary>
        /// This is the parsed ApiError, which is null when the error body was empty.
        /// </summary>
        public TResult Result { get; private set; }

        public LicensingApiException(string message, int statusCode, string response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, TResult result, System.Exception innerException)
            : base(message, statusCode, response, headers, innerException)
        {
            Result = result;
        }
    }
}
