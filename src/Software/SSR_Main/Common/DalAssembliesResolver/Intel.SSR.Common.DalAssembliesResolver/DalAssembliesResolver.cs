using System;
using System.IO;
using System.Reflection;

namespace Intel.SSR.Common.DalAssembliesResolver
{
    /// <summary>
    /// DalAssembliesResolver loads the assemblies that are missing from the DAL folder of the application.
    /// </summary>
    public static class DalAssembliesResolver
    {
        private static bool isRegistered = false;

        /// <summary>
        /// Registers, once, the handler that resolves a missing assembly from the DAL folder.
        /// </summary>
        public static void AssembliesResolver()
        {
            // Repeated calls attach the handler only once.
            if (isRegistered) return;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromDal;
            isRegistered = true;
        }

        private static Assembly ResolveFromDal(object sender, ResolveEventArgs args)
        {
            // Only the simple name of the request is used, so version and culture play no part in
            // the lookup.
            String path = Path.Combine(Paths.Paths.CurrentDirectory, "DAL", new AssemblyName(args.Name).Name + ".dll");
            if (File.Exists(path)) return Assembly.LoadFrom(path);
            // With null, this handler leaves the assembly unresolved.
            return null;
        }
    }
}
