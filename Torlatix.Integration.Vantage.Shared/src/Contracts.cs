namespace Torlatix.Integration.Vantage.Shared.PublicApi.Contracts
{
    using System = global::System;

    public partial class SkillListItemDto
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }

    public partial class SkillDto
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("fields")]
        public System.Collections.Generic.ICollection<FieldDto> Fields { get; set; }
    }

    public partial class FieldDto
    {
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The fallback converter reads an unrecognised type string as FieldType.Unknown instead of
        /// failing the whole skill response.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type")]
        [Newtonsoft.Json.JsonConverter(typeof(Torlatix.Integration.Vantage.Shared.PublicApi.FallbackStringEnumConverter))]
        public FieldType Type { get; set; }

        [Newtonsoft.Json.JsonProperty("textFormat")]
        [Newtonsoft.Json.JsonConverter(typeof(Torlatix.Integration.Vantage.Shared.PublicApi.FallbackStringEnumConverter))]
        public TextFormat TextFormat { get; set; }

        /// <summary>
        /// Null counts as false in GetPossibleFields, so only an explicit true makes the field a
        /// table.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("isRepeatable")]
        public bool? IsRepeatable { get; set; }

        /// <summary>
        /// May be null for leaf fields; GetPossibleFields checks for null before walking it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("children")]
        public System.Collections.Generic.ICollection<FieldDto> Children { get; set; }
    }

    /// <summary>
    /// Unknown must keep that exact name, because FallbackStringEnumConverter finds its fallback
    /// member by the string "Unknown". It is also value 0, so an absent property reads as Unknown.
    /// </summary>
    public enum FieldType
    {
        Unknown = 0,
        Text = 1,
        Number = 2,
        Date = 3,
        Checkmark = 4,
        Group = 5,
        CheckmarkGroup = 6,
        Picture = 7,
    }

    public enum TextFormat
    {
        Unknown = 0,
        Text = 1,
        Number = 2,
    }

    public partial class TransactionCreateRequest
    {
        [Newtonsoft.Json.JsonProperty("skillId")]
        public string SkillId { get; set; }

        [Newtonsoft.Json.JsonProperty("registrationParameters")]
        public System.Collections.Generic.ICollection<TransactionRegistrationParameter> RegistrationParameters { get; set; }
    }

    public partial class NewTransactionResult
    {
        [Newtonsoft.Json.JsonProperty("transactionId")]
        public System.Guid TransactionId { get; set; }
    }

    public partial class CreatedTransactionResult
    {
        [Newtonsoft.Json.JsonProperty("transactionId")]
        public System.Guid TransactionId { get; set; }
    }

    public partial class TransactionRegistrationParameter
    {
        [Newtonsoft.Json.JsonProperty("key")]
        public string Key { get; set; }

        [Newtonsoft.Json.JsonProperty("value")]
        public string Value { get; set; }
    }

    public partial class TransactionFileRegistrationParameter
    {
        [Newtonsoft.Json.JsonProperty("key")]
        public string Key { get; set; }

        [Newtonsoft.Json.JsonProperty("value")]
        public string Value { get; set; }
    }

    public partial class TransactionFileMetadataDto
    {
        /// <summary>
        /// Nullable, so an absent index stays null rather than becoming 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("index")]
        public int? Index { get; set; }

        [Newtonsoft.Json.JsonProperty("registrationParameters")]
        public System.Collections.Generic.ICollection<TransactionFileRegistrationParameter> RegistrationParameters { get; set; }
    }

    public partial class TransactionMetadataDto
    {
        [Newtonsoft.Json.JsonProperty("files")]
        public System.Collections.Generic.ICollection<TransactionFileMetadataDto> Files { get; set; }
    }

    public partial class TransactionLaunchMetadataDto
    {
        [Newtonsoft.Json.JsonProperty("registrationParameters")]
        public System.Collections.Generic.ICollection<TransactionRegistrationParameter> RegistrationParameters { get; set; }

        [Newtonsoft.Json.JsonProperty("files")]
        public System.Collections.Generic.ICollection<TransactionFileMetadataDto> Files { get; set; }
    }

    public partial class TransactionDto
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public System.Guid Id { get; set; }

        [Newtonsoft.Json.JsonProperty("skillId")]
        public string SkillId { get; set; }

        /// <summary>
        /// An unrecognised status string reads as Unknown rather than throwing, so a status value
        /// this enum does not list still lets the transaction deserialize.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status")]
        [Newtonsoft.Json.JsonConverter(typeof(Torlatix.Integration.Vantage.Shared.PublicApi.FallbackStringEnumConverter))]
        public TransactionStatus Status { get; set; }

        [Newtonsoft.Json.JsonProperty("manualReviewLink")]
        public string ManualReviewLink { get; set; }

        [Newtonsoft.Json.JsonProperty("error")]
        public string Error { get; set; }

        [Newtonsoft.Json.JsonProperty("documents")]
        public System.Collections.Generic.ICollection<ExtractedDocumentDto> Documents { get; set; }
    }

    public enum TransactionStatus
    {
        Unknown = 0,
        New = 1,
        Processing = 2,
        Processed = 3,
        Failed = 4,
        Canceled = 5,
    }

    public partial class ExtractedDocumentDto
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public System.Guid Id { get; set; }

        [Newtonsoft.Json.JsonProperty("resultFiles")]
        public System.Collections.Generic.ICollection<ResultFileDto> ResultFiles { get; set; }

        [Newtonsoft.Json.JsonProperty("classification")]
        public DocumentClassificationDto Classification { get; set; }
    }

    public partial class DocumentClassificationDto
    {
        [Newtonsoft.Json.JsonProperty("resultClass")]
        public DocumentClassDto ResultClass { get; set; }

        /// <summary>
        /// A non-nullable bool, so an absent property reads as false and cannot be told apart from
        /// an explicit false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("isResultClassConfident")]
        public bool IsResultClassConfident { get; set; }

        [Newtonsoft.Json.JsonProperty("classConfidences")]
        public System.Collections.Generic.ICollection<ClassConfidenceDto> ClassConfidences { get; set; }
    }

    public partial class DocumentClassDto
    {
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
    }

    public partial class ClassConfidenceDto
    {
        [Newtonsoft.Json.JsonProperty("className")]
        public string ClassName { get; set; }

        [Newtonsoft.Json.JsonProperty("confidence")]
        public int Confidence { get; set; }
    }

    public partial class ResultFileDto
    {
        [Newtonsoft.Json.JsonProperty("fileId")]
        public string FileId { get; set; }

        [Newtonsoft.Json.JsonProperty("fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// An unknown file type likewise reads as ResultFileType.Unknown.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type")]
        [Newtonsoft.Json.JsonConverter(typeof(Torlatix.Integration.Vantage.Shared.PublicApi.FallbackStringEnumConverter))]
        public ResultFileType Type { get; set; }
    }

    public enum ResultFileType
    {
        Unknown = 0,
        Json = 1,
        Text = 2,
    }

    public partial class TransactionDocumentCreateRequest
    {
    }

    public partial class NewTransactionDocumentResult
    {
        [Newtonsoft.Json.JsonProperty("documentId")]
        public System.Guid DocumentId { get; set; }
    }

    public partial class TransactionDocumentMetadataDto
    {
    }

    public partial class TransactionDocumentResult
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public System.Guid Id { get; set; }

        [Newtonsoft.Json.JsonProperty("sourceFiles")]
        public System.Collections.Generic.ICollection<SourceFileDto> SourceFiles { get; set; }
    }

    public partial class SourceFileDto
    {
        [Newtonsoft.Json.JsonProperty("fileId")]
        public string FileId { get; set; }

        [Newtonsoft.Json.JsonProperty("fileName")]
        public string FileName { get; set; }
    }

    public partial class SubscriptionShortDto
    {
    }

    public partial class LicenseIncrementRequest
    {
    }

    public partial class ProblemDetails
    {
        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("title")]
        public string Title { get; set; }

        [Newtonsoft.Json.JsonProperty("status")]
        public int? Status { get; set; }

        [Newtonsoft.Json.JsonProperty("detail")]
        public string Detail { get; set; }
    }

    public partial class FileParameter
    {
        /// <summary>
        /// The stream is stored as given and this class never disposes it, so the caller keeps
        /// ownership.
        /// </summary>
        public FileParameter(System.IO.Stream data, string fileName, string contentType = null)
        {
            Data = data;
            FileName = fileName;
            ContentType = contentType;
        }

        public System.IO.Stream Data { get; private set; }

        public string FileName { get; private set; }

        public string ContentType { get; private set; }
    }

    /// <summary>
    /// A downloaded file; disposing it closes the stream and releases the response it came with.
    /// </summary>
    public partial class FileResponse : System.IDisposable
    {
        /// <summary>
        /// Either may be null; Dispose skips whichever is missing.
        /// </summary>
        private System.IDisposable _client;
        private System.IDisposable _response;

        public int StatusCode { get; private set; }

        public System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> Headers { get; private set; }

        public System.IO.Stream Stream { get; private set; }

        public FileResponse(int statusCode, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.IO.Stream stream, System.IDisposable client, System.IDisposable response)
        {
            StatusCode = statusCode;
            Headers = headers;
            Stream = stream;
            _client = client;
            _response = response;
        }

        /// <summary>
        /// Stream is disposed first and without a null check, so a FileResponse built with a null
        /// stream throws here and leaves the response and client undisposed.
        /// </summary>
        public void Dispose()
        {
            Stream.Dispose();
            if (_response != null)
                _response.Dispose();
            if (_client != null)
                _client.Dispose();
        }
    }

    public partial class ApiException : System.Exception
    {
        public int StatusCode { get; private set; }

        public string Response { get; private set; }

        public System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> Headers { get; private set; }

        /// <summary>
        /// The message includes at most the first 512 characters of the body. A 2,000-character
        /// body shows only 512 of them, while Response keeps the full text. A null body is shown as
        /// "(null)".
        /// </summary>
        public ApiException(string message, int statusCode, string response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.Exception innerException)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + ((response == null) ? "(null)" : response.Substring(0, response.Length >= 512 ? 512 : response.Length)), innerException)
        {
            StatusCode = statusCode;
            Response = response;
            Headers = headers;
        }
    }

    public partial class ApiException<TResult> : ApiException
    {
        /// <summary>
        /// Holds the typed body alongside the raw Response text that the base class keeps.
        /// </summary>
        public TResult Result { get; private set; }

        public ApiException(string message, int statusCode, string response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, TResult result, System.Exception innerException)
            : base(message, statusCode, response, headers, innerException)
        {
            Result = result;
        }
    }
}
