// Stand-in for the Vantage cloud service: sign-in and the public API routes the Client calls, state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;

namespace VantageServer
{
	public static class Program
	{
		public static async Task Main(string[] args)
		{
			var i = Array.IndexOf(args, "--urls");
			var app = await Server.StartAsync(i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5080");
			Console.WriteLine("Vantage stand-in listening on " + string.Join(", ", app.Urls) + " (Ctrl+C stops it)");
			await app.WaitForShutdownAsync();
		}
	}

	public static class Server
	{
		internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings
		{
			Converters = { new StringEnumConverter() },
			NullValueHandling = NullValueHandling.Ignore
		};

		/// <summary>Starts the stand-in on <paramref name="url"/> (port 0 picks a free port; app.Urls tells which).</summary>
		public static async Task<WebApplication> StartAsync(string url = "http://127.0.0.1:0")
		{
			var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.UseUrls(url);
			var app = builder.Build();
			var settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "vantage.settings.json")), Json);
			new Service(settings).Map(app);
			await app.StartAsync();
			return app;
		}
	}

	public sealed class Settings
	{
		public List<User> Users { get; set; } = new List<User>();
		public List<Skill> Skills { get; set; } = new List<Skill>();
	}

	public sealed class User
	{
		public string Name { get; set; }
		public string Password { get; set; }
		public List<string> Tenants { get; set; } = new List<string>();
	}

	public sealed class Skill
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Type { get; set; }
		public List<Field> Fields { get; set; } = new List<Field>();
		public List<string> Classes { get; set; } = new List<string>();
	}

	public sealed class Field
	{
		public string Name { get; set; }
		public FieldType Type { get; set; }
		public bool IsRepeatable { get; set; }
		public List<Field> Children { get; set; } = new List<Field>();
		public bool IsGroup => Type == FieldType.Group || Type == FieldType.CheckmarkGroup;
	}

	sealed class StoredFile
	{
		public string Id = Guid.NewGuid().ToString("N");
		public string Name;
		public string ContentType;
		public byte[] Data;
	}

	sealed class Doc
	{
		public Guid Id = Guid.NewGuid();
		public string Name;
		public Dictionary<string, string> Parameters;
		public List<StoredFile> Sources = new List<StoredFile>();
		public List<ResultFileDto> ResultFiles = new List<ResultFileDto>();
		public Processing.ClassResult Classification;
	}

	sealed class Txn
	{
		public Guid Id = Guid.NewGuid();
		public Skill Skill;
		public string Tenant;
		public DateTimeOffset Created = DateTimeOffset.UtcNow;
		public TransactionStatus Status = TransactionStatus.New;
		public string Error;
		public string ManualReviewLink;
		public Dictionary<string, string> Parameters;
		public List<Doc> Documents = new List<Doc>();
		public Dictionary<string, StoredFile> Results = new Dictionary<string, StoredFile>();
	}

	sealed class Service
	{
		private readonly Settings _settings;
		private readonly Dictionary<string, (string User, string Tenant)> _tokens = new Dictionary<string, (string, string)>();
		private readonly Dictionary<Guid, Txn> _txns = new Dictionary<Guid, Txn>();

		public Service(Settings settings) => _settings = settings;

		public void Map(WebApplication app)
		{
			app.MapPost("/auth2/connect/token", Task<IResult> (HttpContext c) => SignIn(c, null));
			app.MapPost("/auth2/{tenant}/connect/token", (HttpContext c, string tenant) => SignIn(c, tenant));

			var api = app.MapGroup("/api/publicapi/v1").AddEndpointFilter(async (ctx, next) =>
			{
				var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
				lock (_txns)
				{
					if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || !_tokens.TryGetValue(auth.Substring(7).Trim(), out var session))
						return Results.StatusCode(401);
					ctx.HttpContext.Items["tenant"] = session.Tenant;
				}
				return await next(ctx);
			});

			api.MapGet("/skills", () => Write(_settings.Skills.Select(s => new SkillListItemDto { Id = s.Id, Name = s.Name, Type = s.Type }).ToList()));
			api.MapGet("/skills/{skillId}", (string skillId) =>
			{
				var s = FindSkill(skillId);
				return s == null ? Problem(404, "Skill not found", skillId)
					: Write(new SkillDto { Id = s.Id, Name = s.Name, Type = s.Type, Fields = s.Fields.Select(ToDto).ToList() });
			});

			api.MapPost("/transactions", async (HttpContext c) =>
			{
				var request = JsonConvert.DeserializeObject<TransactionCreateRequest>(await new StreamReader(c.Request.Body).ReadToEndAsync(), Server.Json);
				var skill = FindSkill(request?.SkillId);
				if (skill == null)
					return Problem(400, "Skill not found", request?.SkillId);
				var t = Create(c, skill, Params(request.RegistrationParameters, p => p.Key, p => p.Value));
				return Write(new NewTransactionResult { TransactionId = t.Id });
			});
			api.MapPost("/transactions/launch", async (HttpContext c) =>
			{
				var skill = FindSkill(c.Request.Query["skillId"]);
				if (skill == null)
					return Problem(400, "Skill not found", c.Request.Query["skillId"]);
				var form = await c.Request.ReadFormAsync();
				var model = Model<TransactionLaunchMetadataDto>(form);
				var t = Create(c, skill, Params(model?.RegistrationParameters, p => p.Key, p => p.Value));
				lock (_txns)
				{
					AddFiles(t, form.Files.GetFiles("Files"), model?.Files);
					t.Status = TransactionStatus.Processing;
				}
				return Write(new CreatedTransactionResult { TransactionId = t.Id });
			});
			api.MapPost("/transactions/{transactionId:guid}/files", async (HttpContext c, Guid transactionId) =>
			{
				var form = await c.Request.ReadFormAsync();
				return Locked(c, transactionId, t =>
				{
					AddFiles(t, form.Files.GetFiles("Files"), Model<TransactionMetadataDto>(form)?.Files);
					return Results.Ok();
				});
			});
			api.MapPost("/transactions/{transactionId:guid}/start", (HttpContext c, Guid transactionId) => Locked(c, transactionId, t =>
			{
				if (t.Status == TransactionStatus.New)
					t.Status = TransactionStatus.Processing;
				return Results.Ok();
			}));
			api.MapGet("/transactions/{transactionId:guid}", (HttpContext c, Guid transactionId) => Locked(c, transactionId, t =>
			{
				Advance(c, t);
				return Write(new TransactionDto
				{
					Id = t.Id,
					SkillId = t.Skill.Id,
					Status = t.Status,
					ManualReviewLink = t.ManualReviewLink,
					Error = t.Error,
					Documents = t.Documents.Select(d => new ExtractedDocumentDto
					{
						Id = d.Id,
						ResultFiles = d.ResultFiles,
						Classification = Processing.ToDto(d.Classification)
					}).ToList()
				});
			}));
			api.MapDelete("/transactions/{transactionId:guid}", (HttpContext c, Guid transactionId) => Locked(c, transactionId, t =>
			{
				_txns.Remove(t.Id);
				return Results.Ok();
			}));
			api.MapGet("/transactions/{transactionId:guid}/files/{fileId}/download", (HttpContext c, Guid transactionId, string fileId) => Locked(c, transactionId, t =>
				t.Results.TryGetValue(fileId, out var f) ? Results.Bytes(f.Data, f.ContentType, f.Name) : Problem(404, "File not found", fileId)));

			api.MapPost("/transactions/{transactionId:guid}/documents", async (HttpContext c, Guid transactionId) =>
			{
				return Locked(c, transactionId, t =>
				{
					var d = new Doc();
					t.Documents.Add(d);
					return Write(new NewTransactionDocumentResult { DocumentId = d.Id });
				});
			});
			api.MapGet("/transactions/{transactionId:guid}/documents", (HttpContext c, Guid transactionId) => Locked(c, transactionId, t =>
			{
				Advance(c, t);
				return Write(t.Documents.Select(ToDto).ToList());
			}));
			api.MapGet("/transactions/{transactionId:guid}/documents/{documentId:guid}", (HttpContext c, Guid transactionId, Guid documentId) => LockedDoc(c, transactionId, documentId, (t, d) =>
			{
				Advance(c, t);
				return Write(ToDto(d));
			}));
			api.MapDelete("/transactions/{transactionId:guid}/documents/{documentId:guid}", (HttpContext c, Guid transactionId, Guid documentId) => LockedDoc(c, transactionId, documentId, (t, d) =>
			{
				t.Documents.Remove(d);
				return Results.Ok();
			}));
			api.MapPost("/transactions/{transactionId:guid}/documents/{documentId:guid}/sourceFiles", async (HttpContext c, Guid transactionId, Guid documentId) =>
			{
				var form = await c.Request.ReadFormAsync();
				return LockedDoc(c, transactionId, documentId, (t, d) =>
				{
					d.Sources.AddRange(form.Files.GetFiles("Files").Select(Store));
					d.Name ??= d.Sources.FirstOrDefault()?.Name;
					return Results.Ok();
				});
			});
			api.MapGet("/transactions/{transactionId:guid}/documents/{documentId:guid}/sourceFiles/{fileId}/download", (HttpContext c, Guid transactionId, Guid documentId, string fileId) =>
				LockedDoc(c, transactionId, documentId, (t, d) =>
				{
					var f = d.Sources.FirstOrDefault(x => x.Id == fileId);
					return f == null ? Problem(404, "File not found", fileId) : Results.Bytes(f.Data, f.ContentType, f.Name);
				}));

			api.MapPut("/subscriptions/{subscriptionId}", (string subscriptionId) => Problem(404, "Subscription not found", subscriptionId));
		}

		private async Task<IResult> SignIn(HttpContext c, string tenant)
		{
			var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : FormCollection.Empty;
			if (form["grant_type"] != "password")
				return Write(new { error = "unsupported_grant_type" }, 400);
			var user = _settings.Users.FirstOrDefault(u => u.Name == form["username"] && u.Password == form["password"]);
			if (string.IsNullOrEmpty(tenant) && user?.Tenants.Count == 1)
				tenant = user.Tenants[0];
			if (user == null || !user.Tenants.Contains(tenant, StringComparer.OrdinalIgnoreCase))
				return Write(new { error = "invalid_grant", error_description = "invalid_username_or_password" }, 400);
			var token = Guid.NewGuid().ToString("N");
			lock (_txns)
				_tokens[token] = (user.Name, tenant);
			return Write(new { access_token = token, token_type = "Bearer", expires_in = 3600 });
		}

		private Skill FindSkill(string id) => _settings.Skills.FirstOrDefault(s => s.Id == id);

		private Txn Create(HttpContext c, Skill skill, Dictionary<string, string> parameters)
		{
			var t = new Txn { Skill = skill, Tenant = (string)c.Items["tenant"], Parameters = parameters };
			lock (_txns)
				_txns[t.Id] = t;
			return t;
		}

		/// <summary>Runs <paramref name="action"/> on the caller's transaction under the state lock; 404 when unknown, 403 for another tenant.</summary>
		private IResult Locked(HttpContext c, Guid id, Func<Txn, IResult> action)
		{
			lock (_txns)
			{
				if (!_txns.TryGetValue(id, out var t))
					return Problem(404, "Transaction not found", id.ToString());
				if (!string.Equals(t.Tenant, (string)c.Items["tenant"], StringComparison.OrdinalIgnoreCase))
					return Problem(403, "Transaction belongs to another tenant", id.ToString());
				return action(t);
			}
		}

		private IResult LockedDoc(HttpContext c, Guid id, Guid documentId, Func<Txn, Doc, IResult> action) => Locked(c, id, t =>
		{
			var d = t.Documents.FirstOrDefault(x => x.Id == documentId);
			return d == null ? Problem(404, "Document not found", documentId.ToString()) : action(t, d);
		});

		/// <summary>Each uploaded file becomes one document; its metadata is the entry with its Index, else the one at its position.</summary>
		private static void AddFiles(Txn t, IReadOnlyList<IFormFile> files, ICollection<TransactionFileMetadataDto> metadata)
		{
			var list = metadata?.ToList() ?? new List<TransactionFileMetadataDto>();
			for (var i = 0; i < files.Count; i++)
			{
				var meta = list.FirstOrDefault(m => m.Index == i) ?? (i < list.Count && list[i].Index == null ? list[i] : null);
				var d = new Doc { Name = files[i].FileName, Parameters = Params(meta?.RegistrationParameters, p => p.Key, p => p.Value) };
				d.Sources.Add(Store(files[i]));
				t.Documents.Add(d);
			}
		}

		private static StoredFile Store(IFormFile file)
		{
			using var ms = new MemoryStream();
			file.CopyTo(ms);
			return new StoredFile { Name = file.FileName, ContentType = string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType, Data = ms.ToArray() };
		}

		/// <summary>A started transaction completes on the read that follows the start (see Processing).</summary>
		private static void Advance(HttpContext c, Txn t)
		{
			if (t.Status != TransactionStatus.Processing || t.ManualReviewLink != null)
				return;
			var empty = t.Documents.SelectMany(d => d.Sources.Count == 0 ? new[] { new StoredFile { Name = d.Name ?? d.Id.ToString(), Data = new byte[0] } } : d.Sources.ToArray())
				.FirstOrDefault(f => string.IsNullOrWhiteSpace(Processing.Text(f.Data)));
			if (empty != null)
			{
				t.Status = TransactionStatus.Failed;
				t.Error = $"File '{empty.Name}' is empty";
				return;
			}
			var results = t.Documents.Select(d => (Doc: d, Result: Processing.Process(t, d))).ToList();
			if (results.Any(r => r.Result.Missing.Count > 0))
			{
				t.ManualReviewLink = $"{c.Request.Scheme}://{c.Request.Host}/manualreview/{t.Id}";
				return;
			}
			foreach (var (d, r) in results)
			{
				var name = Path.GetFileNameWithoutExtension(d.Name ?? d.Id.ToString());
				d.Classification = r.Classification;
				d.ResultFiles = new List<ResultFileDto>
				{
					AddResult(t, name + ".json", "application/json", r.Json, ResultFileType.Json),
					AddResult(t, name + ".txt", "text/plain", r.Text, ResultFileType.Text)
				};
			}
			t.Status = TransactionStatus.Processed;
		}

		private static ResultFileDto AddResult(Txn t, string name, string contentType, string content, ResultFileType type)
		{
			var f = new StoredFile { Name = name, ContentType = contentType, Data = Encoding.UTF8.GetBytes(content) };
			t.Results[f.Id] = f;
			return new ResultFileDto { FileId = f.Id, FileName = f.Name, Type = type };
		}

		private static TransactionDocumentResult ToDto(Doc d) => new TransactionDocumentResult
		{
			Id = d.Id,
			SourceFiles = d.Sources.Select(f => new SourceFileDto { FileId = f.Id, FileName = f.Name }).ToList()
		};

		private static FieldDto ToDto(Field f) => new FieldDto
		{
			Name = f.Name,
			Type = f.Type,
			TextFormat = f.Type == FieldType.Number ? TextFormat.Number : f.Type == FieldType.Text ? TextFormat.Text : TextFormat.Unknown,
			IsRepeatable = f.IsRepeatable,
			Children = f.Children.Count == 0 ? null : f.Children.Select(ToDto).ToList()
		};

		private static Dictionary<string, string> Params<T>(IEnumerable<T> items, Func<T, string> key, Func<T, string> value)
		{
			var result = new Dictionary<string, string>();
			foreach (var item in items ?? Enumerable.Empty<T>())
				if (key(item) != null)
					result[key(item)] = value(item);
			return result;
		}

		private static T Model<T>(IFormCollection form) where T : class =>
			form.TryGetValue("Model", out var model) && !string.IsNullOrEmpty(model) ? JsonConvert.DeserializeObject<T>(model, Server.Json) : null;

		private static IResult Write(object value, int status = 200) =>
			Results.Content(JsonConvert.SerializeObject(value, Server.Json), "application/json", Encoding.UTF8, status);

		private static IResult Problem(int status, string title, string detail) => Write(new ProblemDetails { Title = title, Status = status, Detail = detail }, status);
	}
}
