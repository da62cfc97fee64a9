/*
 * Builds the Autofac container behind Web API. Project classes are registered under their
 * interfaces, the update repository under its open generic type, and controllers under their
 * concrete type. AutofacWebApiResolver then answers Web API's service requests from that one
 * container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using Autofac;
using NordeFen.UnattendedWeighing.UpdateRepository;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Web.API
{
    /// <summary>
    /// Registers the project's classes by their interfaces, and the controllers, so that each
    /// controller is built with its constructor arguments.
    /// </summary>
    public static class ContainerConfig
    {
        public static IContainer Build()
        {
            var builder = new ContainerBuilder();
            var assembly = typeof(ContainerConfig).Assembly;
            // Picks each non-controller type of this assembly that implements at least one
            // interface from a NordeFen or JALNOVO namespace, and registers it under all of its
            // interfaces; a class with no such interface is not registered.
            builder.RegisterAssemblyTypes(assembly)
                .Where(t => !typeof(IHttpController).IsAssignableFrom(t) && t.GetInterfaces().Any(i =>
                    i.Namespace != null && (i.Namespace.StartsWith("NordeFen") || i.Namespace.StartsWith("JALNOVO"))))
                .AsImplementedInterfaces();
            // Open generic registration: IUpdateRepository<T> resolves to UpdateRepository<T> for
            // any T.
            builder.RegisterGeneric(typeof(UpdateRepository<>)).As(typeof(IUpdateRepository<>));
            builder.RegisterAssemblyTypes(assembly).Where(t => typeof(IHttpController).IsAssignableFrom(t));
            return builder.Build();
        }
    }

    public class AutofacWebApiResolver : IDependencyResolver
    {
        private readonly IContainer _container;

        public AutofacWebApiResolver(IContainer container)
        {
            _container = container;
        }

        public object GetService(Type serviceType)
        {
            // An unregistered type gives null rather than an exception, so Web API falls back to
            // its own default for that service.
            return _container.IsRegistered(serviceType) ? _container.Resolve(serviceType) : null;
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            var service = GetService(serviceType);
            return service == null ? Enumerable.Empty<object>() : new[] { service };
        }

        public IDependencyScope BeginScope()
        {
            // Every scope is this resolver itself, so per-request resolutions come from the root
            // container.
            return this;
        }

        public void Dispose()
        {
        }
    }
}
