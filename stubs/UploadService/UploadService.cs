// Stand-in for the image upload web service that the Freeform tab's UploadServiceSoapClient calls,
// a server that can't be had here. A small HTTP SOAP 1.1 service on localhost: UploadImage
// (action http://tempuri.org/UploadImage) stores the bytes it gets in its folder and answers the URL
// at which a GET then serves them. An empty key is refused with a SOAP fault.
//
//     UploadService.exe [port] [folder]      (defaults: 8731, ./uploads; see the program's App.config)
namespace UploadService
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using System.Xml.Linq;

    public sealed class UploadService : IDisposable
    {
        private static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace tempuri = "http://tempuri.org/";

        private readonly HttpListener listener = new HttpListener();
        private readonly int port;
        private readonly string folder;

        public UploadService(int port, string folder)
        {
            this.port = port;
            this.folder = Path.GetFullPath(folder);
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            var folder = args.Length > 1 ? args[1] : "uploads";
            using (var service = new UploadService(port, folder))
            {
                service.Start();
                Console.WriteLine("Upload service on http://localhost:{0}/UploadService.asmx, files in {1}", port, service.folder);
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
        }

        public void Start()
        {
            Directory.CreateDirectory(folder);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                try
                {
                    if (context.Request.HttpMethod == "GET")
                        ServeFile(context);
                    else
                        Upload(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void ServeFile(HttpListenerContext context)
        {
            var path = Path.Combine(folder, Path.GetFileName(context.Request.Url.AbsolutePath));
            if (!File.Exists(path))
            {
                context.Response.StatusCode = 404;
                return;
            }
            var bytes = File.ReadAllBytes(path);
            context.Response.ContentType = path.EndsWith(".png") ? "image/png" : "image/jpeg";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private void Upload(HttpListenerContext context)
        {
            var envelope = XDocument.Load(context.Request.InputStream);
            var call = envelope.Descendants(tempuri + "UploadImage").FirstOrDefault();
            if (call == null)
            {
                Reply(context, 500, Fault("soap:Client", "Only UploadImage is served here."));
                return;
            }

            var key = (string) call.Element(tempuri + "key");
            if (string.IsNullOrEmpty(key))
            {
                Reply(context, 500, Fault("soap:Client", "An upload key is required."));
                return;
            }

            var bytes = Convert.FromBase64String((string) call.Element(tempuri + "bitmapData") ?? string.Empty);
            var isPng = bytes.Length > 3 && bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
            var name = Guid.NewGuid().ToString("N") + (isPng ? ".png" : ".jpg");
            File.WriteAllBytes(Path.Combine(folder, name), bytes);

            var url = "http://localhost:" + port + "/images/" + name;
            Reply(context, 200, new XElement(tempuri + "UploadImageResponse", new XElement(tempuri + "UploadImageResult", url)));
        }

        private static XElement Fault(string code, string message)
        {
            return new XElement(soap + "Fault",
                                new XAttribute(XNamespace.Xmlns + "soap", soap),
                                new XElement("faultcode", code),
                                new XElement("faultstring", message));
        }

        private static void Reply(HttpListenerContext context, int status, XElement body)
        {
            var document = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", body));
            var bytes = Encoding.UTF8.GetBytes(document.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
