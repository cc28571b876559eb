using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ImprisonedLauncher;

public static class Wordpress
{
	private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

	// The WordPress REST API; any failure gives an empty list
	public static async Task<List<PostEntry>> GetLastPosts(int count)
	{
		try
		{
			string json = await _httpClient.GetStringAsync($"{Settings.BlogUrl}wp-json/wp/v2/posts?per_page={count}&_embed");
			return JsonNode.Parse(json)!.AsArray().Select(post => new PostEntry(
				ToPlainText((string)post!["title"]!["rendered"]!),
				ToPlainText((string)post["excerpt"]!["rendered"]!),
				(string?)post["_embedded"]?["wp:featuredmedia"]?[0]?["source_url"] ?? "",
				(string)post["link"]!)).ToList();
		}
		catch (Exception)
		{
			return new List<PostEntry>();
		}
	}

	private static string ToPlainText(string html)
	{
		return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", "")).Trim();
	}
}
