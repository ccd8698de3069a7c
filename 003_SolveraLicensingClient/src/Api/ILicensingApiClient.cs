
#pragma warning disable 108
#pragma warning disable 114
#pragma warning disable 1591

namespace Solvera.Licensing.Client.Api {
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;


    /// <summary>Specifies options for an application event that is tracked by Solvera.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ApplicationEventType
    {
        /// <summary>
        /// EnumMember values are the camelCase names sent on the wire for each event type.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"custom")]
        Custom = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = @"applicationStart")]
        ApplicationStart = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = @"applicationStop")]
        ApplicationStop = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = @"userLogin")]
        UserLogin = 3,
    
        [System.Runtime.Serialization.EnumMember(Value = @"userLogout")]
        UserLogout = 4,
    
        [System.Runtime.Serialization.EnumMember(Value = @"featureUsage")]
        FeatureUsage = 5,
    
        [System.Runtime.Serialization.EnumMember(Value = @"pageView")]
        PageView = 6,
    
        [System.Runtime.Serialization.EnumMember(Value = @"elementClick")]
        ElementClick = 7,
    
        [System.Runtime.Serialization.EnumMember(Value = @"formSubmit")]
        FormSubmit = 8,
    
        [System.Runtime.Serialization.EnumMember(Value = @"fileDownload")]
        FileDownload = 9,
    
        [System.Runtime.Serialization.EnumMember(Value = @"fileUpload")]
        FileUpload = 10,
    
        [System.Runtime.Serialization.EnumMember(Value = @"search")]
        Search = 11,
    
    }

    /// <summary>
    /// Every operation has an overload without a CancellationToken next to one that takes it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public interface ILicensingApiClient
    {
        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ActivationStateAndTokenModel> Activate_ActivateAsync(ActivateEntitlementApiRequest model);

        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ActivationStateAndTokenModel> Activate_ActivateAsync(ActivateEntitlementApiRequest model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ActivationStateModel> Activation_GetActivationStateAsync();
    
        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ActivationStateModel> Activation_GetActivationStateAsync(System.Threading.CancellationToken cancellationToken);


        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ActivationStateAndTokenModel> Activation_RefreshAsync();
    
        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ActivationStateAndTokenModel> Activation_RefreshAsync(System.Threading.CancellationToken cancellationToken);


        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Activation_DeactivateAsync();
    
        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Activation_DeactivateAsync(System.Threading.CancellationToken cancellationToken);


        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ActivationEntitlementModel> Activation_GetActivationEntitlementAsync();
    
        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ActivationEntitlementModel> Activation_GetActivationEntitlementAsync(System.Threading.CancellationToken cancellationToken);


        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task EventsTracking_TrackEventAsync(TrackEventApiRequest model);
    
        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task EventsTracking_TrackEventAsync(TrackEventApiRequest model, System.Threading.CancellationToken cancellationToken);


        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FeatureStateModel> ActivationFeatures_CheckoutFeatureAsync(CheckoutFeatureApiRequest model);
    
        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FeatureStateModel> ActivationFeatures_CheckoutFeatureAsync(CheckoutFeatureApiRequest model, System.Threading.CancellationToken cancellationToken);


        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FeatureStateModel> ActivationFeatures_ReturnFeatureAsync(ReturnFeatureApiRequest model);
    
        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FeatureStateModel> ActivationFeatures_ReturnFeatureAsync(ReturnFeatureApiRequest model, System.Threading.CancellationToken cancellationToken);


        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task ActivationFeatures_TrackFeatureUsageAsync(FeatureUsageApiRequest model);
    
        /// <returns>Success</returns>
        /// <exception cref="LicensingApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task ActivationFeatures_TrackFeatureUsageAsync(FeatureUsageApiRequest model, System.Threading.CancellationToken cancellationToken);

    }
}
