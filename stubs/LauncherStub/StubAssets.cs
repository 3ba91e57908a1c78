// Stand-in files for the launcher's tests (local testing only): deterministic game files, add-on
// zips, blank placeholder PNGs and the self-signed certificate of the stand-in server.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;

namespace LauncherStub;

public static class StubAssets
{
    // A data entry with "text" holds that text; otherwise "size" bytes derived from the seed.
    public static byte[] GameFileBytes(string seed, JsonObject entry)
    {
        if (entry["text"] is { } text) return Encoding.UTF8.GetBytes(text.GetValue<string>());
        var bytes = new byte[entry["size"]!.GetValue<int>()];
        for (int offset = 0, block = 0; offset < bytes.Length; offset += 32, block++)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes($"{seed}#{block}"));
            hash.AsSpan(0, Math.Min(32, bytes.Length - offset)).CopyTo(bytes.AsSpan(offset));
        }
        return bytes;
    }

    // Add-on folders at the zip's root, each with a .toc and a .lua file.
    public static byte[] AddonZip(JsonObject addon)
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
        {
            foreach (var folder in addon["folders"]!.AsArray().Select(f => (string)f!))
            {
                void Add(string name, string content)
                {
                    using var writer = new StreamWriter(zip.CreateEntry($"{folder}/{name}").Open());
                    writer.Write(content);
                }
                Add($"{folder}.toc", $"## Title: {addon["name"]}\n## Version: {addon["version"]}\n## Author: {addon["author"]}\n{folder}.lua\n");
                Add($"{folder}.lua", $"-- {folder} {addon["version"]}\nprint(\"{folder} loaded\")\n");
            }
        }
        return stream.ToArray();
    }

    // A blank 320x180 PNG whose light colour depends on the name.
    public static byte[] Png(string name)
    {
        const int width = 320, height = 180, row = 1 + width * 3;
        var colour = SHA256.HashData(Encoding.UTF8.GetBytes(name));
        var raw = new byte[row * height];
        for (var i = 0; i < raw.Length; i++)
            raw[i] = i % row == 0 ? (byte)0 : (byte)(160 + colour[(i % row - 1) % 3] / 3);
        using var compressed = new MemoryStream();
        using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal)) zlib.Write(raw);

        using var png = new MemoryStream();
        png.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        void Chunk(string type, byte[] data)
        {
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(typed);
            BinaryPrimitives.WriteUInt32BigEndian(number, Crc32(typed));
            png.Write(number);
        }
        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8; // bit depth
        header[9] = 2; // RGB
        Chunk("IHDR", header);
        Chunk("IDAT", compressed.ToArray());
        Chunk("IEND", []);
        return png.ToArray();
    }

    static uint Crc32(byte[] data)
    {
        var crc = 0xFFFFFFFFu;
        foreach (var b in data)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
        }
        return ~crc;
    }

    // The folder holding stub-cert.pfx (for the server) and stub-cert.pem (for SSL_CERT_FILE):
    // STUB_CERT_DIR, else stubs/.cert as recorded at build time.
    public static string CertDirectory =>
        Environment.GetEnvironmentVariable("STUB_CERT_DIR") ??
        typeof(StubAssets).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "StubCertDir").Value!;

    // Made on first use: self-signed for 127.0.0.1, ::1 and localhost, valid two years.
    public static X509Certificate2 Certificate()
    {
        var pfx = Path.Combine(CertDirectory, "stub-cert.pfx");
        var pem = Path.Combine(CertDirectory, "stub-cert.pem");
        if (File.Exists(pfx) && File.Exists(pem))
        {
            var existing = X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
            if (existing.NotAfter > DateTime.Now.AddDays(1)) return existing;
        }

        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=Launcher API stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(IPAddress.Loopback);
        names.AddIpAddress(IPAddress.IPv6Loopback);
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
        using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2));
        Directory.CreateDirectory(CertDirectory);
        File.WriteAllBytes(pfx, made.Export(X509ContentType.Pkcs12));
        if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(pfx, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        File.WriteAllText(pem, made.ExportCertificatePem() + "\n");
        Console.WriteLine($"Made a certificate; trust it with SSL_CERT_FILE={pem}");
        return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
    }
}
