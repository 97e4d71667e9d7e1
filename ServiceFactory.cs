/*
 * Builds one static Unity container on first use of the class by loading the first *.Services.dll
 * found in the application's bin folder and registering each of its types against every interface
 * it implements. Callers then resolve implementations through the generic lookups, by interface
 * alone or by interface name.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Unity;

public class ServiceFactory
{
    private static IUnityContainer container;

    private static string filePath = string.Empty;

    static ServiceFactory()
    {
        container = new UnityContainer();
        filePath = AppDomain.CurrentDomain.BaseDirectory;
        Register(LoadService());
    }

    private static Assembly LoadService()
    {
        // If no file matches, FirstOrDefault yields null and LoadFile throws, failing the static
        // initializer.
        return Assembly.LoadFile(Directory.GetFiles(filePath + @"\bin", @"*.Services.dll").FirstOrDefault());
    }

    private static void Register(Assembly service)
    {
        Type[] types = service.GetTypes();
        foreach (var item in types)
        {
            var interfaces = item.GetInterfaces();
            bool severalInterfaces = interfaces.Length > 1;
            foreach (var t in interfaces)
            {
                // A type with several interfaces is registered under each interface's name, so a
                // class implementing IA and IB must be resolved as GetService<IA>("IA").
                if (severalInterfaces)
                {
                    container.RegisterType(t, item, t.Name);
                }
                else
                {
                    container.RegisterType(t, item);
                }
            }
        }
    }

    public static T GetService<T>() where T : class
    {
        return container.Resolve<T>();
    }

    public static T GetService<T>(string name) where T : class
    {
        return container.Resolve<T>(name);
    }

    public static T LazyT<T>() where T : class
    {
        Lazy<T> lazy = new Lazy<T>(() => GetService<T>());
        // Value is read at once, so the service is resolved during this call.
        return lazy.Value;
    }
}
