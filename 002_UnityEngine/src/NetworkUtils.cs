public static class NetworkUtils
{
	/// <summary>
	/// Puts ip in place of the authority (host[:port]) of an http url and returns the old one in
	/// host, for the Host header. Other urls, or an empty ip, come back unchanged.
	/// </summary>
	public static string ReplaceHost2Ip(string url, string ip, out string host)
	{
		host = null;
		int start = url.IndexOf("://");
		if (start < 0) {
			return url;
		}
		start += 3;
		int end = url.IndexOfAny(new char[] { '/', '?', '#' }, start);
		if (end < 0) {
			end = url.Length;
		}
		host = url.Substring(start, end - start);
		if (string.IsNullOrEmpty(ip) || !url.StartsWith("http")) {
			return url;
		}
		return url.Substring(0, start) + ip + url.Substring(end);
	}
}
