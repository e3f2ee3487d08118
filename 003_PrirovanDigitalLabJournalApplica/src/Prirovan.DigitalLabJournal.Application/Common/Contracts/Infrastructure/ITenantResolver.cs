using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure
{
    /// <summary>
    /// Carries which tenant the current request or background job belongs to. A null tenant id
    /// marks host scope, so every tenant-specific getter must cope with null or empty results.
    /// Background jobs pass the tenant explicitly through SetTenantInfo, including the name.
    /// </summary>
    public interface ITenantResolver
    {
        /// <summary>
        /// A request is considered as a host request if it is coming from localhost:8000 or if the tenant id is empty
        /// otherwise not (it is only localhost:44391 or if the tenant id is not empty).
        /// </summary>
        bool IsHost { get; }

        /// <summary>
        /// A request is considered as a gateway request if it is coming from localhost:8000 (GatewayRequestPort).
        /// </summary>
        bool IsGatewayRequest { get; }

        /// <summary>
        /// Gets the tenant id.
        /// </summary>
        /// <returns>Returns the tenant id if this is a tenant request. Otherwise, it will return null.</returns>
        Guid? GetTenantId();

        /// <summary>
        /// This sets the tenant information.
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="tenantName">This is only used for back-ground jobs.</param>
        /// <param name="isGatewayRequest"></param>
        void SetTenantInfo(Guid? tenantId, string tenantName = "", bool isGatewayRequest = false);

        /// <summary>
        /// Sets the connection string accordingly.
        /// </summary>
        /// <param name="contextOptionsBuilder"></param>
        void SetConnectionString(DbContextOptionsBuilder contextOptionsBuilder);

        /// <summary>
        /// Gets the tenant name.
        /// </summary>
        /// <returns>Returns the tenant name if this is a tenant request. Otherwise, it will return empty string.</returns>
        string GetTenantName();

        /// <summary>
        /// Base64 text form of the tenant logo; GetTenantLogo returns it as a BinaryLogo.
        /// </summary>
        string GetTenantLogoBase64String();

        /// <summary>
        /// Gets the tenant logo.
        /// </summary>
        /// <returns>Returns the tenant logo information if it is found an tenant request. Otherwise, it will return null.</returns>
        BinaryLogo GetTenantLogo();
    }
}
