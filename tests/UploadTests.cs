/*
 * Starts the upload service on a free loopback port with a fresh temp folder. It then checks that
 * bytes sent through the SOAP client come back unchanged from the returned URL, and that an empty
 * key is refused.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using BraroRen.TypograFix.TypograFix;
using Xunit;

namespace TypograFix.Tests
{
    public class UploadTests
    {
        [Fact]
        public void UploadedImageIsServedAtTheAnsweredUrlAndAnEmptyKeyIsRefused()
        {
            // Port 0 lets the OS choose a free port. The probe is stopped so the service can bind
            // that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();

            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            using (var service = new UploadService.UploadService(port, folder))
            {
                service.Start();
                // Only the first four bytes match the PNG signature; the test checks the byte
                // round trip, not the image.
                var bytes = new byte[] {0x89, (byte) 'P', (byte) 'N', (byte) 'G', 1, 2, 3};
                var address = new EndpointAddress("http://localhost:" + port + "/UploadService.asmx");

                using (var client = new UploadServiceSoapClient(new BasicHttpBinding(), address))
                {
                    var url = client.UploadImage(bytes, "key");
                    Assert.Equal(bytes, new WebClient().DownloadData(url));
                }

                using (var client = new UploadServiceSoapClient(new BasicHttpBinding(), address))
                    Assert.Throws<FaultException>(() => client.UploadImage(bytes, string.Empty));
            }
        }
    }
}
