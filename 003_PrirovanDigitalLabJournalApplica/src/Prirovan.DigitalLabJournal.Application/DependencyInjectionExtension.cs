/*
 * Registers the application layer in the DI container. It adds MediatR handlers from this
 * assembly, with notifications published concurrently and requests passing through validation and
 * transaction pipeline behaviors. It also adds scoped managers, singleton mappers, and
 * FluentValidation validators, plus factory delegates that build validators configured for a given
 * set of data types. Add_Drasalix_Application is the entry point: it calls the private helpers and
 * returns the same collection so calls can be chained.
 */
using System.Reflection;
using FluentValidation;
using MediatR;
using MediatR.NotificationPublishers;
using Microsoft.Extensions.DependencyInjection;
using Prirovan.DigitalLabJournal.Application.Common.Behaviours;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Application.ErrorFeedback;
using Prirovan.DigitalLabJournal.Application.ExpectedValueRange;
using Prirovan.DigitalLabJournal.Application.GroupJournals;
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Application.Services;
using Prirovan.DigitalLabJournal.Application.Users;
using Prirovan.DigitalLabJournal.Application.Violation;

namespace Prirovan.DigitalLabJournal.Application;

public static class DependencyInjectionExtension
{
	public static IServiceCollection Add_Drasalix_Application(this IServiceCollection services)
	{
		AddMediatRWithPipelines(services);

		AddManager(services);
		AddMapper(services);
		AddValidators(services);

		services.AddScoped<PasswordGeneratorService>();
		
		return services;
	}
	
	private static IServiceCollection AddManager(this IServiceCollection services)
	{
		// Managers are scoped, so each request scope gets its own instance, shared by everything
		// resolved in that scope.
		services.AddScoped<JournalsManager>();
		services.AddScoped<JournalRowsManager>();
		services.AddScoped<JournalVersionManager>();
		services.AddScoped<ErrorFeedbackManager>();
		services.AddScoped<DataTypeManager>();
		services.AddScoped<DepartmentsManager>();
		services.AddScoped<GroupsManager>();
		services.AddScoped<UsersManager>();
		services.AddScoped<ViolationsManager>();

		return services;
	}

	private static IServiceCollection AddMapper(this IServiceCollection services)
	{
		// Mappers are singletons, shared for the application's lifetime. They must not hold
		// per-request state or take scoped services as dependencies.
		services.AddSingleton<JournalsMapper>();
		services.AddSingleton<JournalVersionMapper>();
		services.AddSingleton<JournalRowMapper>();
		services.AddSingleton<JournalRowValueMapper>();
		services.AddSingleton<DataTypeMapper>();
		services.AddSingleton<DepartmentsMapper>();
		services.AddSingleton<ExpectedValueRangeMapper>();
		services.AddSingleton<GroupsMapper>();
		services.AddSingleton<GroupJournalsMapper>();
		services.AddSingleton<UsersMapper>();
		services.AddSingleton<ViolationsMapper>();

		return services;
	}
	
	private static IServiceCollection AddMediatRWithPipelines(this IServiceCollection services)
	{
		// AssemblyReference only anchors the application assembly, so MediatR scans the assembly
		// that contains it.
		var applicationAssembly = typeof(AssemblyReference).Assembly;

		services.AddMediatR(config =>
		{
			config.RegisterServicesFromAssembly(applicationAssembly);
			// TaskWhenAllPublisher starts every handler of a notification and awaits them
			// together, instead of running them one after another.
			config.NotificationPublisher = new TaskWhenAllPublisher(); 
		});

		// Transient, so each resolution creates a new instance.
		services.AddTransient<CreateInitialTenantService>();

		// MediatR runs behaviors in registration order. ValidationBehavior therefore wraps
		// TransactionBehaviour and runs before it on every request.
		services.AddTransient(typeof(IPipelineBehavior<,>), typeof(ValidationBehavior<,>));
		services.AddTransient(typeof(IPipelineBehavior<,>), typeof(TransactionBehaviour<,>));
		return services;
	}

	private static IServiceCollection AddValidators(this IServiceCollection services)
	{
		// Scans the assembly for AbstractValidator implementations. The three basic validators
		// below are also registered explicitly, so the factories can resolve them.
		services.AddValidatorsFromAssemblyContaining(typeof(AssemblyReference));

		services.AddScoped<ColumnApiRequestBasicValidator>();
		// This factory takes the data types known at call time, resolves the scope's validator,
		// and calls InitDataTypeRelatedRules before returning it. Rules that depend on data types
		// cannot be built at registration, because the data types are only available when the
		// factory is called.
		services.AddScoped<Func<IEnumerable<DataTypeResponse>, ColumnApiRequestBasicValidator>>(provider => dataTypes =>
		{
			var validator = provider.GetService<ColumnApiRequestBasicValidator>()!;
			validator.InitDataTypeRelatedRules(dataTypes);

			return validator;
		});
		
		services.AddScoped<AddJournalVersionBasicValidator>();
		// Same factory pattern as above, for adding a journal version.
		services.AddScoped<Func<IEnumerable<DataTypeResponse>, AddJournalVersionBasicValidator>>(provider => dataTypes =>
		{
			var validator = provider.GetService<AddJournalVersionBasicValidator>()!;
			validator.InitDataTypeRelatedRules(dataTypes);

			return validator;
		});
		
		services.AddScoped<EditJournalVersionBasicValidator>();
		// Same factory pattern as above, for editing a journal version.
		services.AddScoped<Func<IEnumerable<DataTypeResponse>, EditJournalVersionBasicValidator>>(provider => dataTypes =>
		{
			var validator = provider.GetService<EditJournalVersionBasicValidator>()!;
			validator.InitDataTypeRelatedRules(dataTypes);

			return validator;
		});
		
		return services;
	}
}
