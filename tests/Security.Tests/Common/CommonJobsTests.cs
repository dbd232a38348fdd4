/*
 * Checks three shared helpers on their own. The runtime-generated XML serializer must round-trip a
 * small object. The embedded application context must accept both an assembly resource name and a
 * file path, and must reject an unknown location. The full machine name must join the host name
 * and the DNS domain.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml;
using Enterprise.Common;
using Enterprise.Common.Spring;
using Enterprise.Common.XmlSerialization;
using Spring.Context;
using Xunit;

namespace Security.Tests.Common
{
    public class CommonJobsTests
    {
        public class Sample
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void SerializerProvider_WritesAndReadsBackTheSameValues()
        {
            var serializer = new RunTimeGenerationXmlSerializerProvider().Handle(typeof(Sample));
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
                serializer.Serialize(writer, new Sample { Name = "subject", Count = 3 });

            var read = (Sample)serializer.Deserialize(XmlReader.Create(new StringReader(text.ToString())));

            Assert.Equal("subject", read.Name);
            Assert.Equal(3, read.Count);
        }

        [Fact]
        public void EmbeddedApplicationContext_LoadsEmbeddedResourceAndFile_AndFailsOnMissingLocation()
        {
            // The bare name has to resolve as an embedded resource of the test assembly, giving
            // exactly one configuration.
            Assert.Single(new EmbeddedApplicationContext("Security.Tests.context.xml").Configurations);

            var file = Path.GetTempFileName();
            // Copying to a temp path makes the location a real file rather than a resource name,
            // so this context must load it from disk.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "context.xml"), file, true);
            Assert.Single(new EmbeddedApplicationContext(file).Configurations);

            var error = Assert.Throws<ApplicationContextException>(() => new EmbeddedApplicationContext("missing.xml"));
            Assert.Contains("does not exist", error.Message);
        }

        [Fact]
        public void FullMachineName_IsHostDotDomain()
        {
            var domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            // With no domain configured, the expected name is the bare host name with no trailing
            // dot.
            Assert.Equal(string.IsNullOrEmpty(domain) ? Dns.GetHostName() : Dns.GetHostName() + "." + domain, HostAndDomainEnvironment.FullMachineName);
        }
    }
}
