// Stand-in for WMI and its client off Windows: serves the instances of the JSON file named by
// CIM_REPOSITORY, else repository.json beside the program, laid out {namespace:{class:[instance]}}.
using Microsoft.Management.Infrastructure.Options;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Management.Infrastructure
{
    public record CimProperty(string Name, object Value);

    public record CimInstance(IEnumerable<CimProperty> CimInstanceProperties) : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class CimSession : IDisposable
    {
        private bool _isDisposed;

        public static CimSession Create(string computerName, CimSessionOptions sessionOptions)
        {
            // Ignores the computer name and options and opens no connection, whereas the real
            // Create connects to the named computer.
            return new CimSession();
        }

        public IEnumerable<CimInstance> EnumerateInstances(string namespaceName, string className)
        {
            ObjectDisposedException.ThrowIf(_isDisposed, this);
            string path = Environment.GetEnvironmentVariable("CIM_REPOSITORY")
                ?? Path.Combine(AppContext.BaseDirectory, "repository.json");
            // A missing namespace or class throws KeyNotFoundException here, where the real
            // session raises CimException.
            JToken instances = JObject.Parse(File.ReadAllText(path))[namespaceName]?[className]
                ?? throw new KeyNotFoundException($"{namespaceName}:{className}");
            foreach (JObject instance in instances)
            {
                yield return new CimInstance(instance.Properties().Select(p => new CimProperty(p.Name, Plain(p.Value))).ToList());
            }
        }

        private static object Plain(JToken token)
        {
            return token is JArray array ? array.Select(Plain).ToArray() : ((JValue)token).Value;
        }

        public void Dispose()
        {
            _isDisposed = true;
        }
    }
}

namespace Microsoft.Management.Infrastructure.Options
{
    public class CimSessionOptions
    {
        public TimeSpan Timeout { get; set; }
    }

    public class DComSessionOptions : CimSessionOptions
    {
    }
}
