/*
 * At startup, registers a handler that resolves assemblies the runtime cannot find by loading them
 * from resources embedded in this executable. A missing resource returns null, so the load fails
 * as it would without the handler.
 */
using BatteryCalibration.Properties;
using System;
using System.IO;
using System.Management;
using System.Reflection;

namespace BatteryCalibration
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var assembly = Assembly.GetEntryAssembly();
                var resource = $"{assembly.EntryPoint.DeclaringType.Namespace}.Dll.{new AssemblyName(args.Name).Name}.dll";
                try
                {
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                    {
                        if (stream is null)
                            return null;
                        var block = new byte[stream.Length];
                        stream.Read(block, 0, block.Length);
                        return Assembly.Load(block);
                    }
                }
                catch (Exception ex)
                {
                    // Any error while reading or loading the bytes is rethrown as a
                    // FileLoadException that names the resource, with the original error kept as
                    // the inner exception.
                    throw new FileLoadException($"Cannot find embedded resource - {resource}", ex);
                }

            };
        }
    }
}
