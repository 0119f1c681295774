/*
 * Reads every WMI instance of a requested class from the local root\Intel\RST namespace and
 * returns them as a JSON string keyed by the class name. A DCOM CIM session is created the first
 * time the CimSession property is read and reused by later GetData calls. Disposal releases that
 * session once.
 */
using Microsoft.Management.Infrastructure;
using Microsoft.Management.Infrastructure.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RstHsaMwRpcClientInterface;
using System;

namespace WMIClient
{
    public class WMIClient : IRstDataSource, IDisposable
    {
        private const string _computerName = "localhost";
        private const string _rstNamespace = "root\\Intel\\RST";
        private bool _isDisposed = false;
        private CimSession _cimSession;

        public WMIClient()
        {
        }

        /// <summary>
        /// Creates the session on first access and caches it in _cimSession.
        /// </summary>
        private CimSession CimSession
        {
            get
            {
                if (_cimSession == null)
                {
                    _cimSession = CreateLocalSession();
                }
                return _cimSession;
            }
        }

        public string GetData(string typeName)
        {
            JObject json = new JObject();
            JArray jsonArray = new JArray();
            var instances = CimSession.EnumerateInstances(_rstNamespace, typeName);
            // Each instance is disposed once its properties are copied. With no matches the result
            // is {"typeName":[]}.
            foreach (var instance in instances)
            {
                using (instance)
                {
                    JObject jsonInstance = new JObject();
                    foreach (var cimProperty in instance.CimInstanceProperties)
                    {
                        // Property values are added as they are, so a null value becomes JSON
                        // null.
                        jsonInstance.Add(new JProperty(cimProperty.Name, cimProperty.Value));
                    }
                    jsonArray.Add(jsonInstance);
                }
            }
            json.Add(typeName, jsonArray);
            return JsonConvert.SerializeObject(json);
        }

        public CimSession CreateLocalSession() 
        {
            DComSessionOptions sessionOptions = new DComSessionOptions
            {
                Timeout = TimeSpan.FromSeconds(15)
            };
            return CimSession.Create(_computerName, sessionOptions);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly object _disposeLock = new object();
        /// <summary>
        /// Only the first caller gets past the flag check. The finalizer path skips the session
        /// because managed objects may already be finalized.
        /// </summary>
        private void Dispose(bool manual)
        {
            lock (_disposeLock)
            {
                if (_isDisposed)
                    return;

                _isDisposed = true;
            }

            if (manual)
            {
                // Null when GetData never ran, so no session exists.
                _cimSession?.Dispose();
            }
        }

        ~WMIClient()
        {
            Dispose(false);
        }
    }
}
