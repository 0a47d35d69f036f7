/*
 * Adds the library's services to a dependency container, with the lifetime chosen per service. The
 * solution service and the action queue are singletons, the action service is transient, and the
 * rest are scoped, which in a Blazor circuit means one instance per user connection. It returns
 * the same collection, so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using Silver.Blazor.ExtendedServices;
using Silver.Services;
using Silver.Services.Implementation;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor
{
    /// <summary>
    /// Registers the services that the components use; the example host and the tests call it.
    /// </summary>
    public static class SilverServiceCollectionExtensions
    {
        public static IServiceCollection AddSilverBlazor(this IServiceCollection services, string solutionFilePath)
        {
            services.AddLogging();
            // The factory defers creating SolutionService until it is first resolved. All circuits
            // then share that one instance, built with the path given here.
            services.AddSingleton<ISolutionService>(_ => new SolutionService(solutionFilePath));
            services.AddSingleton<IActionQueueService, ActionQueueService>();
            // Transient, so every resolution gets a new ActionService.
            services.AddTransient<IActionService, ActionService>();
            services.AddScoped<IControllerService, ControllerService>();
            services.AddScoped<IUserService, UserService>();
            services.AddScoped<IMethodEvaluator, MethodEvaluator>();
            services.AddScoped<IValueEvaluatorService, ValueEvaluatorService>();
            services.AddScoped<IMathService, MathService>();
            services.AddScoped<SfDialogService>();
            // Scoped, so each circuit has its own view mode and its own OnChange subscribers.
            services.AddScoped<IAppState, AppState>();
            services.AddScoped<ISilverJsHandler, SilverJsHandler>();
            services.AddScoped<IInteractiveAuthorizationOperations, InteractiveAuthorizationOperations>();
            services.AddScoped<ISubControllerRenderer, SubControllerRenderer>();
            services.AddScoped<ICardViewRenderer, CardViewRenderer>();
            return services;
        }
    }
}
