// The client side of the printer's KcsIO SOAP service, the part a service reference makes:
// the client, its message and data contracts and its fault types, with the members that
// Program and the KcsIO contract use.
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace localhost.KcsIO
{
    /// <summary>
    /// JobHandle is the job key that StartJob returns. Every per-job request in this file carries a
    /// JobHandle, so Key is what ties a page, its data and its finish to one job.
    /// </summary>
    [DataContractAttribute]
    public class JobHandle
    {
        [DataMemberAttribute]
        public int Key { get; set; }
    }

    /// <summary>
    /// Job settings carried by StartJobRequest. Its members set no Order, so the
    /// DataContractSerializer writes them alphabetically by name, and a new member is placed on the
    /// wire by its name, not by where it is declared.
    /// </summary>
    [DataContractAttribute]
    public class JobCreationSetting
    {
        [DataMemberAttribute]
        public string AccountingItem1Name { get; set; }
        [DataMemberAttribute]
        public byte[] AccountingItem1Token { get; set; }
        [DataMemberAttribute]
        public string AccountingItem2Name { get; set; }
        [DataMemberAttribute]
        public byte[] AccountingItem2Token { get; set; }
        [DataMemberAttribute]
        public bool Collate { get; set; }
        [DataMemberAttribute]
        public string JobDisplayName { get; set; }
        [DataMemberAttribute]
        public int JobSetCount { get; set; }
        [DataMemberAttribute]
        public string Pin { get; set; }
        [DataMemberAttribute]
        public string UserName { get; set; }
        [DataMemberAttribute]
        public byte[] UserToken { get; set; }
    }

    /// <summary>
    /// Page settings carried by StartPageRequest, also written alphabetically by name. The fields
    /// are plain ints except PageDisplayName, and DataMember emits default values, so an unset
    /// field goes out as 0 and is not left out.
    /// </summary>
    [DataContractAttribute]
    public class PageCreationSetting
    {
        [DataMemberAttribute]
        public int ExitTray { get; set; }
        [DataMemberAttribute]
        public int FoldingPresetId { get; set; }
        [DataMemberAttribute]
        public int ImageCompression { get; set; }
        [DataMemberAttribute]
        public int ImageDataFormat { get; set; }
        [DataMemberAttribute]
        public int ImageHorizontalPixelCount { get; set; }
        [DataMemberAttribute]
        public int ImageHorizontalResolution { get; set; }
        [DataMemberAttribute]
        public int ImageVerticalPixelCount { get; set; }
        [DataMemberAttribute]
        public int ImageVerticalResolution { get; set; }
        [DataMemberAttribute]
        public int MediaId { get; set; }
        [DataMemberAttribute]
        public int PageCopyCount { get; set; }
        [DataMemberAttribute]
        public string PageDisplayName { get; set; }
        [DataMemberAttribute]
        public int PrintMode { get; set; }
    }

    /// <summary>
    /// Result of GetJobStatus. With no data members, any elements the service puts inside it are
    /// skipped on reading.
    /// </summary>
    [DataContractAttribute]
    public class JobStatus
    {
    }
}

namespace ExternalInterface
{
    /// <summary>
    /// Fault detail types. None sets Name or Namespace, so their wire names come from the class
    /// names and the CLR namespace ExternalInterface. None of them declares a member.
    /// </summary>
    [DataContractAttribute]
    public class ArgumentNullFault
    {
    }

    [DataContractAttribute]
    public class OtherFault
    {
    }

    [DataContractAttribute]
    public class InvalidSettingFault
    {
    }

    [DataContractAttribute]
    public class InvalidTransitionFault
    {
    }
}

namespace localhost
{
    /// <summary>
    /// Wrapped request: the body members sit inside an element named by WrapperName, and Order
    /// fixes the child order. Every message here uses the same KcsIO namespace.
    /// </summary>
    [MessageContractAttribute(WrapperName = "StartJob", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class StartJobRequest
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public KcsIO.JobCreationSetting setting;
    }

    [MessageContractAttribute(WrapperName = "StartJobResponse", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class StartJobResponse
    {
        /// <summary>
        /// The handle that the client's StartJob unwraps and returns.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public KcsIO.JobHandle StartJobResult;
    }

    [MessageContractAttribute(WrapperName = "StartPage", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class StartPageRequest
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public KcsIO.JobHandle handle;
        /// <summary>
        /// Order 1 puts the page settings after the handle in the StartPage body.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 1)]
        public KcsIO.PageCreationSetting setting;
    }

    [MessageContractAttribute(WrapperName = "StartPageResponse", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class StartPageResponse
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public bool StartPageResult;
    }

    /// <summary>
    /// A single chunk of page data. The tests show how it is used: a 150000-byte page goes out as
    /// chunks of 100000 and 50000 bytes with sequenceNumber 0 and 1, and endFlag true on the last
    /// chunk only when a ResetPrinter marker ends the page.
    /// </summary>
    [MessageContractAttribute(WrapperName = "SendData", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class SendData
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public KcsIO.JobHandle handle;
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 1)]
        public byte[] data;
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 2)]
        public int sequenceNumber;
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 3)]
        public bool endFlag;
    }

    [MessageContractAttribute(WrapperName = "FinishPage", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class FinishPageRequest
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public KcsIO.JobHandle handle;
        /// <summary>
        /// The tests send 10 here, the same as ImageVerticalPixelCount in their command file.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 1)]
        public int lineCount;
    }

    [MessageContractAttribute(WrapperName = "FinishPageResponse", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class FinishPageResponse
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public int FinishPageResult;
    }

    [MessageContractAttribute(WrapperName = "AbortPage", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class AbortPageRequest
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public KcsIO.JobHandle handle;
    }

    /// <summary>
    /// AbortPageResponse has no body members, so its wrapper element is empty and AbortPage returns
    /// nothing.
    /// </summary>
    [MessageContractAttribute(WrapperName = "AbortPageResponse", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class AbortPageResponse
    {
    }

    [MessageContractAttribute(WrapperName = "FinishJob", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class FinishJobRequest
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public KcsIO.JobHandle handle;
    }

    [MessageContractAttribute(WrapperName = "FinishJobResponse", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class FinishJobResponse
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public bool FinishJobResult;
    }

    [MessageContractAttribute(WrapperName = "AbortJob", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class AbortJobRequest
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public KcsIO.JobHandle handle;
    }

    [MessageContractAttribute(WrapperName = "AbortJobResponse", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class AbortJobResponse
    {
    }

    [MessageContractAttribute(WrapperName = "GetJobStatus", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class GetJobStatusRequest
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public KcsIO.JobHandle handle;
    }

    [MessageContractAttribute(WrapperName = "GetJobStatusResponse", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class GetJobStatusResponse
    {
        [MessageBodyMemberAttribute(Namespace = "http://localhost/KcsIO/", Order = 0)]
        public KcsIO.JobStatus GetJobStatusResult;
    }

    /// <summary>
    /// The GetPrinterStatus and GetPrinterInfo request and response types carry no body members,
    /// and KcsIOClient has no method that uses them.
    /// </summary>
    [MessageContractAttribute(WrapperName = "GetPrinterStatus", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class GetPrinterStatusRequest
    {
    }

    [MessageContractAttribute(WrapperName = "GetPrinterStatusResponse", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class GetPrinterStatusResponse
    {
    }

    [MessageContractAttribute(WrapperName = "GetPrinterInfo", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class GetPrinterInfoRequest
    {
    }

    [MessageContractAttribute(WrapperName = "GetPrinterInfoResponse", WrapperNamespace = "http://localhost/KcsIO/", IsWrapped = true)]
    public class GetPrinterInfoResponse
    {
    }

    /// <summary>
    /// KcsIOClient turns each service operation into a plain method call. Each per-job method
    /// builds one request message from its arguments, sends it through Channel and returns a single
    /// field of the response. ClientBase opens the WCF channel on the first call if it is not yet
    /// open. Connect, Disconnect and KeepAlive are service operations, and WCF's own Open and Close
    /// are separate from them.
    /// </summary>
    public class KcsIOClient : ClientBase<global::KcsIO>
    {
        /// <summary>
        /// Binding and address come from the caller, so no endpoint section is read from
        /// configuration.
        /// </summary>
        public KcsIOClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public void Connect()
        {
            // With nothing listening, this call throws EndpointNotFoundException, as the
            // no-printer test's log shows.
            Channel.Connect();
        }

        public void Disconnect()
        {
            Channel.Disconnect();
        }

        public void KeepAlive()
        {
            Channel.KeepAlive();
        }

        public KcsIO.JobHandle StartJob(KcsIO.JobCreationSetting setting)
        {
            // The tests' stub answers with Key 1.
            return Channel.StartJob(new StartJobRequest { setting = setting }).StartJobResult;
        }

        public bool StartPage(KcsIO.JobHandle handle, KcsIO.PageCreationSetting setting)
        {
            return Channel.StartPage(new StartPageRequest { handle = handle, setting = setting }).StartPageResult;
        }

        public void SendData(KcsIO.JobHandle handle, byte[] data, int sequenceNumber, bool endFlag)
        {
            // The caller numbers the chunks and marks the last one. No result is passed back.
            Channel.SendData(new SendData { handle = handle, data = data, sequenceNumber = sequenceNumber, endFlag = endFlag });
        }

        public int FinishPage(KcsIO.JobHandle handle, int lineCount)
        {
            // Returns the int FinishPageResult from the response.
            return Channel.FinishPage(new FinishPageRequest { handle = handle, lineCount = lineCount }).FinishPageResult;
        }

        public bool FinishJob(KcsIO.JobHandle handle)
        {
            return Channel.FinishJob(new FinishJobRequest { handle = handle }).FinishJobResult;
        }

        public void AbortJob(KcsIO.JobHandle handle)
        {
            // In the tests, AbortJob follows the last SendData directly, with no FinishPage or
            // FinishJob.
            Channel.AbortJob(new AbortJobRequest { handle = handle });
        }

        public void AbortPage(KcsIO.JobHandle handle)
        {
            Channel.AbortPage(new AbortPageRequest { handle = handle });
        }

        public KcsIO.JobStatus GetJobStatus(KcsIO.JobHandle handle)
        {
            // Returns the response's JobStatus. In the tests, the stub logs the call with the
            // handle's Key.
            return Channel.GetJobStatus(new GetJobStatusRequest { handle = handle }).GetJobStatusResult;
        }
    }
}
