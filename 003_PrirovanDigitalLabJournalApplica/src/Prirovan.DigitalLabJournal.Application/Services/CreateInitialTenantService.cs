namespace Prirovan.DigitalLabJournal.Application.Services;

public sealed class CreateInitialTenantService;
