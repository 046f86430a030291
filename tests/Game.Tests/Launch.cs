using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

/// <summary>Loads the game afresh, as a new launch: its static state (AudioLoader, CountryAnalyzer, the cached purchases...)
/// lives as long as the app.</summary>
internal sealed class Launch : AssemblyLoadContext
{
    protected override Assembly Load(AssemblyName name)
    {
        var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
        return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
    }

    /// <summary>Runs the test method again in a new launch of the game and returns true; false in that launch.</summary>
    internal static bool Again(object tests, string test)
    {
        var type = tests.GetType();
        if (AssemblyLoadContext.GetLoadContext(type.Assembly) != AssemblyLoadContext.Default) return false;
        var fresh = new Launch().LoadFromAssemblyPath(type.Assembly.Location).GetType(type.FullName);
        object instance = null;
        try
        {
            instance = Activator.CreateInstance(fresh);
            fresh.GetMethod(test).Invoke(instance, null);
        }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        finally { (instance as IDisposable)?.Dispose(); }
        return true;
    }
}
