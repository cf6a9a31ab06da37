/*
 * Holds one release record read with System.Text.Json, where each attribute maps a camelCase JSON
 * key onto its property. Strings default to empty, the nullable ones stay null when the key is
 * absent, and PublishedAt is kept as unparsed text.
 */
using System.Text.Json.Serialization;

namespace RaltaRo.Web;

public class ReleaseInfo
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("title")]
    public string Title { get; set; } = "";

    [JsonPropertyName("description")]
    public string Description { get; set; } = "";

    [JsonPropertyName("channel")]
    public string Channel { get; set; } = "";

    [JsonPropertyName("version")]
    public string Version { get; set; } = "";

    [JsonPropertyName("imageUrl")]
    public string? ImageUrl { get; set; }

    [JsonPropertyName("appUrl")]
    public string? AppUrl { get; set; }

    [JsonPropertyName("publishedAt")]
    public string? PublishedAt { get; set; }
}
