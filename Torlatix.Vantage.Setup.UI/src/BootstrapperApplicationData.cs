/*
 * Answers questions about the bundle, its packages and its payloads by running XPath lookups
 * against a WiX bootstrapper application data XML document. The constructor binds the "bad" prefix
 * to the WiX namespace. Every lookup selects one element under the document root by that prefix
 * and reads one of its attributes. The package getters for display name, installed size and
 * version catch any failure and fall back to a default. The bundle, product code and payload
 * getters let failures propagate.
 */
using System;
using System.Xml;

namespace Torlatix.Vantage.Setup.UI
{
    public class BootstrapperApplicationData
    {
        private readonly XmlDocument _Document;
        private readonly XmlNamespaceManager _Manager;

        public  BootstrapperApplicationData(XmlDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            _Document = document;
            _Manager = new XmlNamespaceManager(_Document.NameTable);
            // Every query below uses the "bad" prefix, so the document's elements must be in this
            // namespace or no node matches.
            _Manager.AddNamespace("bad", "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData");
        }
        
        private string GetBundleProperty(string property)
        {
            // If the element or the attribute is absent, SelectSingleNode or the attribute indexer
            // yields null, and reading Value throws NullReferenceException.
            return _Document.DocumentElement.SelectSingleNode("bad:WixBundleProperties", _Manager).Attributes[property].Value;
        }

        public string GetBundleDisplayName()
        {
            return GetBundleProperty("DisplayName");
        }

        public string GetBundleId()
        {
            return GetBundleProperty("Id");
        }

        private string GetPackageProperty(string package, string property)
        {
            return _Document.DocumentElement.SelectSingleNode("bad:WixPackageProperties[@Package='" + package + "']", _Manager).Attributes[property].Value;
        }

        public string GetPackageDisplayName(string package)
        {
            try
            {
                return GetPackageProperty(package, "DisplayName");
            }
            catch (Exception)
            {
                // A package with no matching element or attribute is shown under its own id.
                return package;
            }
        }

        public int GetPackageInstalledSize(string package)
        {
            try
            {
                // A parse failure or an overflow also falls into the catch and yields 0.
                return Int32.Parse(GetPackageProperty(package, "InstalledSize"));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public string GetPackageVersion(string package)
        {
            try
            {
                return GetPackageProperty(package, "Version");
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        public string GetProductCode(string package)
        {
            // The product code is read only when PackageType equals "Msi" exactly, case included,
            // and any other type gives "". An unknown package throws here, since there is no
            // catch.
            return GetPackageProperty(package, "PackageType").Equals("Msi") ? GetPackageProperty(package, "ProductCode") : "";
        }

        private string GetPayloadProperty(string payload, string property)
        {
            return _Document.DocumentElement.SelectSingleNode("bad:WixPayloadProperties[@Payload='" + payload + "']", _Manager).Attributes[property].Value;
        }

        public string GetPayloadLocalPath(string payload)
        {
            return GetPayloadProperty(payload, "Name");
        }


    }
}
