// Part of the stand-in for the provider app's backend: the backend owns the blob storage account the
// app uploads signatures to, so at start the stand-in makes sure the app's two containers exist in the
// local storage emulator (Azurite) that PROVIDER_STORAGE points at.
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ProviderApi;

public static class Storage
{
    const string DevKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

    public static async Task CreateContainers(string connectionString, params string[] containers)
    {
        // Only AccountName, AccountKey and BlobEndpoint are read here; unlike the Azure Storage
        // SDK, which also honours UseDevelopmentStorage, DefaultEndpointsProtocol and
        // EndpointSuffix, any missing key falls back to the local emulator's default account, key
        // and address.
        var parts = connectionString.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
            .ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1].Trim() : "", StringComparer.OrdinalIgnoreCase);
        var account = parts.GetValueOrDefault("AccountName", "devstoreaccount1");
        var key = Convert.FromBase64String(parts.GetValueOrDefault("AccountKey", DevKey));
        var endpoint = parts.GetValueOrDefault("BlobEndpoint", $"http://127.0.0.1:10000/{account}").TrimEnd('/');
        using var http = new HttpClient();
        foreach (var container in containers)
            for (int attempt = 1; ; attempt++)
                try
                {
                    var uri = new Uri($"{endpoint}/{container}?restype=container");
                    var request = new HttpRequestMessage(HttpMethod.Put, uri) { Content = new ByteArrayContent(Array.Empty<byte>()) };
                    var date = DateTime.UtcNow.ToString("R");
                    request.Headers.Add("x-ms-date", date);
                    request.Headers.Add("x-ms-version", "2018-03-28");
                    var toSign = $"PUT\n\n\n\n\n\n\n\n\n\n\n\nx-ms-date:{date}\nx-ms-version:2018-03-28\n/{account}{uri.AbsolutePath}\nrestype:container";
                    var signature = Convert.ToBase64String(new HMACSHA256(key).ComputeHash(Encoding.UTF8.GetBytes(toSign)));
                    request.Headers.TryAddWithoutValidation("Authorization", $"SharedKey {account}:{signature}");
                    var response = await http.SendAsync(request);
                    if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.Conflict)
                        throw new InvalidOperationException($"{(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
                    Console.WriteLine($"Blob container {container}: ready");
                    break;
                }
                catch (Exception e) when (attempt < 20)
                {
                    if (attempt == 1) Console.WriteLine($"Blob container {container}: waiting for storage ({e.Message})");
                    await Task.Delay(500);
                }
    }
}
