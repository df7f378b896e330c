/*
 * Checks the connection and common libraries. ConnectionTests runs WebDAVConnection calls against
 * the shared Server fixture, small HttpListener servers and an unresolvable host. CommonTests
 * covers the command-line parser, encryption, the expiry cache and resource messages, and needs no
 * server. Transfers hand back a thread whose Errors are read only after it ends; other calls
 * either return a result or throw a typed exception.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using ElriBex.Common.Caching;
using ElriBex.Common.CommandLine;
using ElriBex.Common.Encryption;
using ElriBex.Common.Resource;
using ElriBex.Proself.Connection;
using ElriBex.Proself.Connection.Exceptions;
using ElriBex.Proself.Connection.Log;
using ElriBex.Proself.Connection.Thread;
using Xunit;

namespace SyncTool.Tests
{
	/// <summary>
	/// Classes in the "server" collection share one Server instance, and the assembly disables
	/// parallel tests, so they never overlap.
	/// </summary>
	[Collection("server")]
	public class ConnectionTests
	{
		private readonly Server server;
		public ConnectionTests(Server server) { this.server = server; }

		/// <summary>
		/// Errors is read only after the transfer thread has ended, so it reflects the whole
		/// transfer.
		/// </summary>
		private static FileTransferThread Wait(FileTransferThread t)
		{
			t.Thread.Join();
			return t;
		}

		[Fact]
		public void PublicCallsWorkAgainstAWebDAVServer()
		{
			string folder;
			WebDAVConnection conn = server.Connect(out folder);
			// FileDownload below takes a path relative to this base, which is why the server's
			// prefix is cut from folder before downloading.
			conn.RequestServer = server.Http;
			Assert.True(conn.IsDAVServer(folder));
			Assert.False(conn.IsProself(folder));
			Assert.Equal("", conn.GetQuotaString(folder));
			Assert.Null(conn.GetMD5(folder, 0, 10));

			// The space and '#' in the name test URL escaping: an unescaped '#' would start a URL
			// fragment and cut the path short.
			string local = Path.Combine(Temp.Make("conn"), "a b#.txt");
			File.WriteAllText(local, "hello");
			Assert.Null(Wait(conn.FileUpload(local, folder + "a b#.txt", 0, false)).Errors);
			Assert.True(conn.FileExsists(folder + "a b#.txt"));
			Assert.False(conn.IsCollection(folder + "a b#.txt"));
			Assert.True(conn.IsCollection(folder));
			Assert.False(conn.FileExsists(folder + "none.txt"));

			conn.PutProperty(folder + "a b#.txt", "SyncDate", "x1", "http://example.test/ns/");
			Assert.Equal("x1", conn.GetItemProperty(folder + "a b#.txt", "SyncDate", "http://example.test/ns/"));
			conn.RemoveProperty(folder + "a b#.txt", "SyncDate", "http://example.test/ns/");
			Assert.Equal("", conn.GetItemProperty(folder + "a b#.txt", "SyncDate", "http://example.test/ns/"));
			// Values are stored as text, so markup characters come back escaped: '&' as &amp;, '<'
			// as &lt;, '>' as &gt;.
			conn.PutProperty(folder + "a b#.txt", "Note", "Tom & <Jerry>", "http://example.test/ns/");
			Assert.Equal("Tom &amp; &lt;Jerry&gt;", conn.GetItemProperty(folder + "a b#.txt", "Note", "http://example.test/ns/"));
			using (StreamReader r = new StreamReader(conn.GetItemProperty(folder + "a b#.txt")))
				Assert.Contains("Tom &amp; &lt;Jerry&gt;", r.ReadToEnd());

			conn.FileMakeDirectory(folder + "sub/");
			// Only one response element comes back although the folder now holds a file and a
			// subfolder, so this asks about the collection itself, not its members.
			using (StreamReader r = new StreamReader(conn.GetCollectionProperty(folder, "getlastmodified")))
				Assert.Single(System.Text.RegularExpressions.Regex.Matches(r.ReadToEnd(), "<D:response"));
			Assert.True(conn.FileCopy(folder + "a b#.txt", folder + "sub/c.txt", false));
			Assert.True(conn.FileMove(folder + "sub/c.txt", folder + "sub/d.txt", true));
			// GetFileList needs the server root to build the hrefs; after the move, sub holds only
			// d.txt, so there is one entry, keyed by its href.
			string root = "http://127.0.0.1:" + server.HttpPort + "/";
			Hashtable list = conn.GetFileList(folder + "sub", root);
			Assert.Single(list);
			foreach (string href in list.Keys) Assert.EndsWith("/sub/d.txt", href);

			string down = local + ".down";
			Assert.Null(Wait(conn.FileDownload(down, folder.Substring(server.Http.Length) + "sub/d.txt")).Errors);
			Assert.Equal("hello", File.ReadAllText(down));

			Assert.True(conn.FileRemove(folder + "sub/"));
			Assert.False(conn.FileExsists(folder + "sub/d.txt"));
		}

		[Fact]
		public void DownloadResumesPastFourGigabytes()
		{
			string folder;
			WebDAVConnection conn = server.Connect(out folder);
			conn.RequestServer = server.Http;
			// size is 4294967290 bytes. Resuming at size - 10 = 4294967280 goes past int.MaxValue
			// (2147483647), so the test fails if that offset is ever narrowed to 32 bits.
			long size = (1L << 32) - 6;
			// The file is written straight into the server's directory tree under www/dav,
			// bypassing WebDAV upload.
			string big = Path.Combine(server.Dir, "www", "dav", folder.Substring(server.Http.Length), "big.bin");
			using (FileStream fs = new FileStream(big, FileMode.Create))
			{
				fs.SetLength(size);
				fs.Seek(-10, SeekOrigin.End);
				fs.Write(System.Text.Encoding.ASCII.GetBytes("0123456789"), 0, 10);
			}
			string down = Path.Combine(Temp.Make("big"), "big.bin");
			Assert.Null(Wait(conn.FileDownload(down, folder.Substring(server.Http.Length) + "big.bin", size - 10)).Errors);
			using (FileStream fs = new FileStream(down, FileMode.Open))
			{
				// The local file starts empty, so the full length with the tail at the end shows
				// the download wrote at the resume offset rather than from zero.
				Assert.Equal(size, fs.Length);
				byte[] tail = new byte[10];
				fs.Seek(-10, SeekOrigin.End);
				fs.Read(tail, 0, 10);
				Assert.Equal("0123456789", System.Text.Encoding.ASCII.GetString(tail));
			}
		}

		[Fact]
		public void FailuresWithoutAnAnswerKeepTheirOwnExceptions()
		{
			WebDAVConnection conn = new WebDAVConnection(new CustomCertificatePolicy(), new LogManager());
			string nowhere = "http://nowhere.invalid/dav/";
			// .invalid never resolves, so there is no HTTP status to map from, and each call
			// throws the exception type of its own operation.
			Assert.Throws<MkColException>(() => conn.FileMakeDirectory(nowhere));
			Assert.Throws<PropFindException>(() => conn.GetCollectionPropertyList(nowhere));
		}

		[Fact]
		public void UploadRecordsConflictAndFullServer()
		{
			string folder;
			WebDAVConnection conn = server.Connect(out folder);
			string local = Path.Combine(Temp.Make("up"), "a.txt");
			File.WriteAllText(local, "data");

			// A missing parent collection: the WebException with 409 that UploadSub retries on.
			UploadExceptionContainer c = (UploadExceptionContainer)Wait(conn.FileUpload(local, folder + "no/a.txt", 0, false)).Errors[0];
			Assert.Equal(HttpStatusCode.Conflict, ((HttpWebResponse)((WebException)c.Exception).Response).StatusCode);
			// SrcPath names the local file whose upload failed.
			Assert.Equal(local, c.SrcPath);

			// 507 becomes InsufficientStorageException.
			HttpListener full = new HttpListener();
			string url = "http://127.0.0.1:" + (server.ProxyPort + 1000) + "/";
			full.Prefixes.Add(url);
			full.Start();
			// Serves two requests. It drains each body so the client can finish sending, then
			// answers any PUT with 507 Insufficient Storage and any other method with 200 and a
			// DAV header.
			ThreadPool.QueueUserWorkItem(delegate {
				for (int i = 0; i < 2; i++)
				{
					HttpListenerContext ctx = full.GetContext();
					ctx.Request.InputStream.CopyTo(Stream.Null);
					ctx.Response.AddHeader("DAV", "1,2");
					ctx.Response.StatusCode = ctx.Request.HttpMethod == "PUT" ? 507 : 200;
					ctx.Response.Close();
				}
			});
			WebDAVConnection conn2 = new WebDAVConnection(new CustomCertificatePolicy(), new LogManager());
			conn2.AddCredential("user", "pass");
			c = (UploadExceptionContainer)Wait(conn2.FileUpload(local, url + "a.txt", 0, false)).Errors[0];
			full.Stop();
			Assert.IsType<InsufficientStorageException>(c.Exception);
		}

		[Fact]
		public void SignInIsAskedForByServerAndProxy()
		{
			WebDAVConnection conn = new WebDAVConnection(new CustomCertificatePolicy(), new LogManager());
			Assert.Throws<UnauthorizedException>(() => conn.IsDAVServer(server.Http));

			// Mono bypasses a proxy for loopback names; .ci/run maps this name to 127.0.0.1.
			string host = "synctool.test";
			WebDAVConnection viaProxy = new WebDAVConnection(new CustomCertificatePolicy(), new LogManager(), new WebProxy("http://" + host + ":" + server.ProxyPort));
			viaProxy.AddCredential("user", "pass");
			string target = "http://" + host + ":" + server.HttpPort + "/dav/";
			// Server credentials alone are not enough: the proxy asks for its own, and the call
			// throws until AddProxyCredential supplies them.
			Assert.Throws<ProxyAuthenticationRequiredException>(() => viaProxy.IsDAVServer(target));
			AuthInfomation proxyAuth = new AuthInfomation();
			proxyAuth.UsrAcc = "user";
			proxyAuth.Password = "pass";
			viaProxy.AddProxyCredential(proxyAuth);
			Assert.True(viaProxy.IsDAVServer(target));
		}

		[Fact]
		public void UntrustedCertificateIsRefusedUntilAccepted()
		{
			CustomCertificatePolicy policy = new CustomCertificatePolicy();
			WebDAVConnection conn = new WebDAVConnection(policy, new LogManager());
			conn.AddCredential("user", "pass");
			// The HTTPS server's certificate has a root this process does not trust; the policy
			// rejects it and records the problem it saw.
			Assert.Throws<TrustFailureException>(() => conn.IsDAVServer(server.Https));
			Assert.Equal((int)CertificateProblem.UNTRUSTEDROOT, policy.LastCertificateProblem);
			policy.UntrustRoot = true;
			Assert.True(conn.IsDAVServer(server.Https));
		}

		[Fact]
		public void PolicyAcceptsOnlyValidOrAllowedProblems()
		{
			CustomCertificatePolicy policy = new CustomCertificatePolicy();
			Assert.True(policy.CheckValidationResult(null, null, null, 0));
			Assert.False(policy.CheckValidationResult(null, null, null, (int)CertificateProblem.EXPIRED));
			policy.Expired = true;
			// Each flag allows only its own problem: Expired admits EXPIRED but not WRONG_USAGE.
			Assert.True(policy.CheckValidationResult(null, null, null, (int)CertificateProblem.EXPIRED));
			Assert.False(policy.CheckValidationResult(null, null, null, (int)CertificateProblem.WRONG_USAGE));
			policy.WrongUsage = true;
			policy.UntrustRoot = true;
			// CN_NO_MATCH stays refused even with the other flags on, and the refused code is
			// recorded in LastCertificateProblem.
			Assert.False(policy.CheckValidationResult(null, null, null, (int)CertificateProblem.CN_NO_MATCH));
			Assert.Equal((int)CertificateProblem.CN_NO_MATCH, policy.LastCertificateProblem);
		}
	}

	public class CommonTests
	{
		[Fact]
		public void CommandLineParserGroupsValuesUnderOptions()
		{
			// Values follow their option until the next one. /L takes loc and /C1 takes 2. '-'
			// works as a prefix like '/', and a lone '/' counts as a value.
			CommandLineParser p = new CommandLineParser(new string[] { "/B", "/L", "loc", "/C1", "2", "-x", "a", "b", "/" });
			Assert.True(p.HasOption("B"));
			Assert.False(p.HasOption("N"));
			Assert.Equal("loc", p.GetSingleParameter("L"));
			Assert.Equal(new string[] { "a", "b", "/" }, p.GetParameter("x"));
			Assert.Null(p.GetSingleParameter("B"));
		}

		[Fact]
		public void EncryptionRoundTripsWithShortAndLongKeys()
		{
			// A one-character key and one far over eight bytes must both decrypt back to the same
			// text, non-ASCII characters included.
			foreach (string key in new string[] { "k", "a key much longer than eight bytes" })
			{
				string enc = StringEncryption.EncryptString("パスワード pass", key);
				Assert.NotEqual("パスワード pass", enc);
				Assert.Equal("パスワード pass", StringEncryption.DecryptString(enc, key));
			}
			// Keys equal in their first eight characters must still give different ciphertexts.
			Assert.NotEqual(StringEncryption.EncryptString("x", "12345678a"), StringEncryption.EncryptString("x", "12345678b"));

			string file = Path.Combine(Temp.Make("enc"), "f.txt");
			File.WriteAllText(file, "contents of the file");
			// EncryptFile writes file + ".enc", and DecryptFile restores the name without that
			// suffix, so the deleted file reappears.
			FileEncryption.EncryptFile(file, "secret key 123");
			File.Delete(file);
			FileEncryption.DecryptFile(file + ".enc", "secret key 123");
			Assert.Equal("contents of the file", File.ReadAllText(file));
		}

		[Fact]
		public void ExpiryCacheForgetsExpiredEntries()
		{
			ExpiryCache cache = new ExpiryCache();
			cache.Insert("a", 1, DateTime.Now.AddMinutes(1));
			cache.Insert("b", 2, DateTime.Now.AddMinutes(-1));
			Assert.Equal(1, cache.Get("a"));
			Assert.Null(cache.Get("b"));
			Assert.Null(cache.Get("c"));
		}

		[Fact]
		public void ResourceMessageReadsTheLoadedLanguage()
		{
			ElriBex.Proself.Constants.LoadResource();
			Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ja");
			Assert.Equal("認証に失敗しました。", ResourceMessage.GetMessage(typeof(UnauthorizedException), 1));
			Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
			Assert.Equal("The sign-in was refused.", ResourceMessage.GetMessage(typeof(UnauthorizedException), 1));
			// A missing id gives a placeholder with the type's full name and the id padded to two
			// digits: 1 becomes "01", and 99 stays "99".
			Assert.StartsWith("[Missing Message ElriBex.Proself.Connection.Exceptions.UnauthorizedException.99]", ResourceMessage.GetMessage(typeof(UnauthorizedException), 99));
			Assert.StartsWith("[Missing Message System.String.01]", ResourceMessage.GetMessage(typeof(string), 1));
		}
	}
}
