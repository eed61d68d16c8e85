/*
 * Runs the generated Client against the ServerFixture's in-process server, and each test builds
 * its own Client through NewClient. Endpoints are called through CallAsync, or Call for the
 * blocking path, and the tests assert on the returned DTOs or on the exact ApiException type and
 * status thrown. Transaction tests create a transaction, attach files, start it and then poll with
 * WaitAsync until it leaves New/Processing, so later assertions see a finished state. The sign-in
 * tests share one InMemoryTokenStore between clients to watch when a token is stored, reused or
 * cleared. All tests in the class share one ServerFixture instance through IClassFixture.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
using VantageServer.Testing;
using Xunit;

namespace Torlatix.Integration.Vantage.Shared.Tests
{
	/// <summary>
	/// The generated endpoint methods, sign-in and the ApiException mapping of the Client, against
	/// the in-process stand-in.
	/// </summary>
	public class ClientTests : IClassFixture<ServerFixture>
	{
		/// <summary>
		/// Injected by xUnit and shared by every test in this class.
		/// </summary>
		private readonly ServerFixture _server;

		public ClientTests(ServerFixture server) => _server = server;

		/// <summary>
		/// Polls the transaction up to 50 times with 20 ms pauses, about one second plus call time.
		/// It returns the first state that is neither New nor Processing, which may be Processed or
		/// another final status, so callers assert which one. If all 50 reads still show work in
		/// progress it throws TimeoutException.
		/// </summary>
		private static async Task<TransactionDto> WaitAsync(Client client, Guid transactionId)
		{
			for (var i = 0; i < 50; i++)
			{
				var transaction = await client.CallAsync(c => c.ApiPublicapiV1TransactionsGetAsync(transactionId));
				if (transaction.Status != TransactionStatus.New && transaction.Status != TransactionStatus.Processing)
					return transaction;
				await Task.Delay(20);
			}
			throw new TimeoutException("Transaction " + transactionId + " did not finish.");
		}

		/// <summary>
		/// Reads the whole download as text; both usings dispose the reader and the FileResponse
		/// even if the read throws.
		/// </summary>
		private static async Task<string> ReadAsync(FileResponse file)
		{
			using (file)
			using (var reader = new StreamReader(file.Stream))
				return await reader.ReadToEndAsync();
		}

		[Fact]
		public async Task Skills_ListAndOneWithItsFields()
		{
			using var client = _server.NewClient();

			// The parameterless overload lists all skills, and the string overload fetches one
			// skill by id with its nested field tree.
			var skills = await client.CallAsync(c => c.ApiPublicapiV1SkillsGetAsync());
			var skill = await client.CallAsync(c => c.ApiPublicapiV1SkillsGetAsync("invoice"));

			Assert.Contains(skills, s => s.Id == "letter" && s.Name == "Letter");
			Assert.Equal("Invoice", skill.Name);
			var lineItems = skill.Fields.Single(f => f.Name == "LineItems");
			Assert.Equal(FieldType.Group, lineItems.Type);
			Assert.True(lineItems.IsRepeatable);
			// Children of a group keep their order, so Description must come before Amount.
			Assert.Equal(new[] { "Description", "Amount" }, lineItems.Children.Select(f => f.Name));
			Assert.Equal(FieldType.Number, skill.Fields.Single(f => f.Name == "Total").Type);
		}

		[Fact]
		public async Task Transaction_CreateFilesStartGetDownloadDelete()
		{
			using var client = _server.NewClient();
			// The sample text is read up front so it can be compared with the Text result file
			// after processing.
			var text = File.ReadAllText(ServerFixture.Sample("invoice.txt"));

			var created = await client.CallAsync(c => c.ApiPublicapiV1TransactionsPostAsync(new TransactionCreateRequest { SkillId = "invoice" }));
			// The stream stays open only for the upload call and is closed before the transaction
			// is started.
			using (var stream = File.OpenRead(ServerFixture.Sample("invoice.txt")))
				await client.CallAsync(c => c.ApiPublicapiV1TransactionsFilesAsync(created.TransactionId, new TransactionMetadataDto(),
					new[] { new FileParameter(stream, "invoice.txt") }));
			// Start comes after the file is attached, so the order here is create, attach, start.
			await client.CallAsync(c => c.ApiPublicapiV1TransactionsStartAsync(created.TransactionId));
			var transaction = await WaitAsync(client, created.TransactionId);

			Assert.Equal(TransactionStatus.Processed, transaction.Status);
			var document = Assert.Single(transaction.Documents);
			var txt = document.ResultFiles.Single(f => f.Type == ResultFileType.Text);
			// The Text result file must read back equal to the uploaded sample text.
			Assert.Equal(text, await ReadAsync(await client.CallAsync(c => c.ApiPublicapiV1TransactionsFilesDownloadAsync(transaction.Id, txt.FileId))));
			// Takes the whole TransactionDto and returns an export for the same transaction, whose
			// single document must carry an extracted-data root.
			var export = await client.CallAsync(c => c.PublicApi_GetTransactionResultFromFileAsync(transaction));
			Assert.Equal(transaction.Id, export.Transaction.Id);
			Assert.NotNull(export.Transaction.Documents.Single().ExtractedData.Root);

			await client.CallAsync(c => c.ApiPublicapiV1TransactionsDeleteAsync(transaction.Id));
			// After deletion, reading the same id fails as ApiException<ProblemDetails> with
			// status 404.
			var gone = await Assert.ThrowsAsync<ApiException<ProblemDetails>>(() => client.CallAsync(c => c.ApiPublicapiV1TransactionsGetAsync(transaction.Id)));
			Assert.Equal(404, gone.StatusCode);
		}

		[Fact]
		public async Task Launch_CreatesAddsFilesAndStartsInOneCall()
		{
			using var client = _server.NewClient();
			// One transaction-level registration parameter, and file metadata with Index 0 that
			// refers to the first and only file in the array below.
			var metadata = new TransactionLaunchMetadataDto
			{
				RegistrationParameters = new[] { new TransactionRegistrationParameter { Key = "source", Value = "test" } },
				Files = new[] { new TransactionFileMetadataDto { Index = 0 } }
			};

			CreatedTransactionResult launched;
			// Uses the blocking Call with AsSync() instead of CallAsync. The launch endpoint
			// creates, attaches and starts in one request, so polling can follow directly.
			using (var stream = File.OpenRead(ServerFixture.Sample("letter.txt")))
				launched = client.Call(c => c.ApiPublicapiV1TransactionsLaunchAsync("letter", metadata,
					new[] { new FileParameter(stream, "letter.txt") }, CancellationToken.None).AsSync());
			var transaction = await WaitAsync(client, launched.TransactionId);

			Assert.Equal(TransactionStatus.Processed, transaction.Status);
			// The letter skill classifies this sample as Contract.
			Assert.Equal("Contract", transaction.Documents.Single().Classification.ResultClass.Name);
		}

		[Fact]
		public async Task Documents_AddListGetSourceFilesDelete()
		{
			using var client = _server.NewClient();
			var transactionId = (await client.CallAsync(c => c.ApiPublicapiV1TransactionsPostAsync(new TransactionCreateRequest { SkillId = "invoice" }))).TransactionId;

			// Adds an empty document. Its id is then taken from the document list, which must hold
			// exactly one entry.
			await client.CallAsync(c => c.ApiPublicapiV1TransactionsDocumentsPostAsync(transactionId, new TransactionDocumentCreateRequest()));
			var documentId = Assert.Single(await client.CallAsync(c => c.ApiPublicapiV1TransactionsDocumentsGetAsync(transactionId))).Id;
			// Three known bytes are uploaded so the downloaded source file can be compared
			// exactly.
			using (var stream = new MemoryStream(new byte[] { 1, 2, 3 }))
				await client.CallAsync(c => c.ApiPublicapiV1TransactionsDocumentsSourceFilesAsync(transactionId, documentId,
					new TransactionDocumentMetadataDto(), new[] { new FileParameter(stream, "page.bin") }));
			var document = await client.CallAsync(c => c.ApiPublicapiV1TransactionsDocumentsGetAsync(transactionId, documentId));
			var source = Assert.Single(document.SourceFiles);
			using (var file = await client.CallAsync(c => c.ApiPublicapiV1TransactionsDocumentsSourceFilesDownloadAsync(transactionId, documentId, source.FileId)))
			using (var copy = new MemoryStream())
			{
				await file.Stream.CopyToAsync(copy);
				Assert.Equal(new byte[] { 1, 2, 3 }, copy.ToArray());
			}
			await client.CallAsync(c => c.ApiPublicapiV1TransactionsDocumentsDeleteAsync(transactionId, documentId));

			// After deleting its only document, the transaction lists no documents.
			Assert.Empty(await client.CallAsync(c => c.ApiPublicapiV1TransactionsDocumentsGetAsync(transactionId)));
			// Checked on the source entry fetched before the delete, so the stored file name came
			// back unchanged.
			Assert.Equal("page.bin", source.FileName);
		}

		[Fact]
		public async Task Subscriptions_NotFound()
		{
			using var client = _server.NewClient();

			// A random subscription id makes the PUT fail with 404, and the exception message
			// begins with "Subscription not found".
			var ex = await Assert.ThrowsAsync<ApiException<ProblemDetails>>(() => client.CallAsync(c =>
				c.ApiPublicapiV1SubscriptionsPutAsync(Guid.NewGuid(), new LicenseIncrementRequest(), CancellationToken.None)));

			Assert.Equal(404, ex.StatusCode);
			Assert.StartsWith("Subscription not found", ex.Message);
		}

		[Fact]
		public async Task SignIn_WrongPasswordIsRefusedWithTheServiceAnswer()
		{
			var store = new InMemoryTokenStore<string>();
			using var client = _server.NewClient(password: "wrong", store: store);

			// ThrowsAsync matches the exact type, so a failed sign-in is a plain ApiException and
			// not the ProblemDetails form. Its raw Response holds the error code, and nothing is
			// written to the store.
			var ex = await Assert.ThrowsAsync<ApiException>(() => client.CallAsync(c => c.ApiPublicapiV1SkillsGetAsync()));

			Assert.Equal(400, ex.StatusCode);
			Assert.Contains("invalid_username_or_password", ex.Response);
			Assert.Null(store.Token);
		}

		[Fact]
		public async Task SignIn_UserOfSeveralTenantsNamesOne()
		{
			// User "shared" belongs to several tenants: without a tenant the sign-in is refused
			// with 400, and with tenant "north" it succeeds.
			using var withoutTenant = _server.NewClient("shared", "shared-pass");
			using var withTenant = _server.NewClient("shared", "shared-pass", "north");

			var ex = await Assert.ThrowsAsync<ApiException>(() => withoutTenant.CallAsync(c => c.ApiPublicapiV1SkillsGetAsync()));

			Assert.Equal(400, ex.StatusCode);
			Assert.NotEmpty(await withTenant.CallAsync(c => c.ApiPublicapiV1SkillsGetAsync()));
		}

		[Fact]
		public async Task SignIn_TokenIsReusedAndClearedOn401()
		{
			var store = new InMemoryTokenStore<string>();
			// The first client signs in and fills the shared store, and the token stays there
			// after that client is disposed.
			using (var first = _server.NewClient(store: store))
				await first.CallAsync(c => c.ApiPublicapiV1SkillsGetAsync());
			var token = store.Token;
			// The stored token is used as it is: this client's wrong password is never sent.
			using var client = _server.NewClient(password: "wrong", store: store);
			await client.CallAsync(c => c.ApiPublicapiV1SkillsGetAsync());
			Assert.Equal(token, store.Token);

			// Replacing the stored token with "expired" makes the next call fail with 401.
			store.UpdateToken(_ => "expired");
			var ex = await Assert.ThrowsAsync<ApiException>(() => client.CallAsync(c => c.ApiPublicapiV1SkillsGetAsync()));

			Assert.Equal(401, ex.StatusCode);
			// A 401 comes as a plain ApiException, and the stored token is cleared so that a later
			// client signs in again.
			Assert.IsNotType<ApiException<ProblemDetails>>(ex);
			Assert.Null(store.Token);
			// A fresh client with the right password signs in again through the now empty store.
			using var again = _server.NewClient(store: store);
			Assert.NotEmpty(await again.CallAsync(c => c.ApiPublicapiV1SkillsGetAsync()));
		}

		[Fact]
		public async Task Errors_400_403_404_ComeAsProblemDetails()
		{
			// robot and the shared user in tenant north are different accounts, so the robot's
			// transaction is forbidden to the other one.
			using var robot = _server.NewClient();
			using var other = _server.NewClient("shared", "shared-pass", "north");
			var transactionId = (await robot.CallAsync(c => c.ApiPublicapiV1TransactionsPostAsync(new TransactionCreateRequest { SkillId = "invoice" }))).TransactionId;

			var badRequest = await Assert.ThrowsAsync<ApiException<ProblemDetails>>(() =>
				robot.CallAsync(c => c.ApiPublicapiV1TransactionsPostAsync(new TransactionCreateRequest { SkillId = "no-such-skill" })));
			var forbidden = await Assert.ThrowsAsync<ApiException<ProblemDetails>>(() =>
				other.CallAsync(c => c.ApiPublicapiV1TransactionsGetAsync(transactionId)));
			var notFound = await Assert.ThrowsAsync<ApiException<ProblemDetails>>(() =>
				robot.CallAsync(c => c.ApiPublicapiV1TransactionsGetAsync(Guid.NewGuid())));

			// The 400, 403 and 404 answers all arrive as ApiException<ProblemDetails>, and for the
			// 403 the body's Status repeats the HTTP code.
			Assert.Equal(new[] { 400, 403, 404 }, new[] { badRequest.StatusCode, forbidden.StatusCode, notFound.StatusCode });
			Assert.Equal(403, forbidden.Result.Status);
		}

		[Fact]
		public async Task Proxy_RequestsGoThroughTheGivenProxy()
		{
			// The host name does not resolve, so only the explicit proxy (the stand-in) can answer.
			using var client = _server.NewClient(baseUrl: "http://vantage.invalid", proxy: new ProxySettings(_server.BaseUrl, "proxy-user", "proxy-pass"));

			// A non-empty skill list proves the request went through the proxy with its
			// credentials.
			Assert.NotEmpty(await client.CallAsync(c => c.ApiPublicapiV1SkillsGetAsync()));
		}
	}
}
