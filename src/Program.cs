using System;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using System.IO;

using localhost;

[ServiceContractAttribute(Namespace = "http://localhost/KcsIO/", ConfigurationName = "KcsIO")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public interface KcsIO
{

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/Connect", ReplyAction = "http://localhost/KcsIO/KcsIO/ConnectResponse")]
    void Connect();

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/Connect", ReplyAction = "http://localhost/KcsIO/KcsIO/ConnectResponse")]
    System.Threading.Tasks.Task ConnectAsync();

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/KeepAlive", ReplyAction = "http://localhost/KcsIO/KcsIO/KeepAliveResponse")]
    void KeepAlive();

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/KeepAlive", ReplyAction = "http://localhost/KcsIO/KcsIO/KeepAliveResponse")]
    System.Threading.Tasks.Task KeepAliveAsync();

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/Disconnect", ReplyAction = "http://localhost/KcsIO/KcsIO/DisconnectResponse")]
    void Disconnect();

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/Disconnect", ReplyAction = "http://localhost/KcsIO/KcsIO/DisconnectResponse")]
    System.Threading.Tasks.Task DisconnectAsync();

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/StartJob", ReplyAction = "http://localhost/KcsIO/KcsIO/StartJobResponse")]
    [FaultContractAttribute(typeof(ExternalInterface.ArgumentNullFault), Action = "http://localhost/KcsIO/KcsIO/StartJobArgumentNullFaultFault", Name = "ArgumentNullFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.OtherFault), Action = "http://localhost/KcsIO/KcsIO/StartJobOtherFaultFault", Name = "OtherFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.InvalidSettingFault), Action = "http://localhost/KcsIO/KcsIO/StartJobInvalidSettingFaultFault", Name = "InvalidSettingFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.InvalidTransitionFault), Action = "http://localhost/KcsIO/KcsIO/StartJobInvalidTransitionFaultFault", Name = "InvalidTransitionFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    StartJobResponse StartJob(StartJobRequest request);

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/StartJob", ReplyAction = "http://localhost/KcsIO/KcsIO/StartJobResponse")]
    System.Threading.Tasks.Task<StartJobResponse> StartJobAsync(StartJobRequest request);
    
    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/StartPage", ReplyAction = "http://localhost/KcsIO/KcsIO/StartPageResponse")]
    [FaultContractAttribute(typeof(ExternalInterface.InvalidSettingFault), Action = "http://localhost/KcsIO/KcsIO/StartPageInvalidSettingFaultFault", Name = "InvalidSettingFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.OtherFault), Action = "http://localhost/KcsIO/KcsIO/StartPageOtherFaultFault", Name = "OtherFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.ArgumentNullFault), Action = "http://localhost/KcsIO/KcsIO/StartPageArgumentNullFaultFault", Name = "ArgumentNullFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.InvalidTransitionFault), Action = "http://localhost/KcsIO/KcsIO/StartPageInvalidTransitionFaultFault", Name = "InvalidTransitionFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    StartPageResponse StartPage(StartPageRequest request);

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/StartPage", ReplyAction = "http://localhost/KcsIO/KcsIO/StartPageResponse")]
    System.Threading.Tasks.Task<StartPageResponse> StartPageAsync(StartPageRequest request);
    
    [OperationContractAttribute(IsOneWay = true, Action = "http://localhost/KcsIO/KcsIO/SendData")]
    void SendData(SendData request);

    [OperationContractAttribute(IsOneWay = true, Action = "http://localhost/KcsIO/KcsIO/SendData")]
    System.Threading.Tasks.Task SendDataAsync(SendData request);
    
    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/FinishPage", ReplyAction = "http://localhost/KcsIO/KcsIO/FinishPageResponse")]
    [FaultContractAttribute(typeof(ExternalInterface.OtherFault), Action = "http://localhost/KcsIO/KcsIO/FinishPageOtherFaultFault", Name = "OtherFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.ArgumentNullFault), Action = "http://localhost/KcsIO/KcsIO/FinishPageArgumentNullFaultFault", Name = "ArgumentNullFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.InvalidTransitionFault), Action = "http://localhost/KcsIO/KcsIO/FinishPageInvalidTransitionFaultFault", Name = "InvalidTransitionFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    FinishPageResponse FinishPage(FinishPageRequest request);

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/FinishPage", ReplyAction = "http://localhost/KcsIO/KcsIO/FinishPageResponse")]
    System.Threading.Tasks.Task<FinishPageResponse> FinishPageAsync(FinishPageRequest request);
    
    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/AbortPage", ReplyAction = "http://localhost/KcsIO/KcsIO/AbortPageResponse")]
    [FaultContractAttribute(typeof(ExternalInterface.OtherFault), Action = "http://localhost/KcsIO/KcsIO/AbortPageOtherFaultFault", Name = "OtherFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.ArgumentNullFault), Action = "http://localhost/KcsIO/KcsIO/AbortPageArgumentNullFaultFault", Name = "ArgumentNullFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.InvalidTransitionFault), Action = "http://localhost/KcsIO/KcsIO/AbortPageInvalidTransitionFaultFault", Name = "InvalidTransitionFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    AbortPageResponse AbortPage(AbortPageRequest request);

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/AbortPage", ReplyAction = "http://localhost/KcsIO/KcsIO/AbortPageResponse")]
    System.Threading.Tasks.Task<AbortPageResponse> AbortPageAsync(AbortPageRequest request);
    
    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/FinishJob", ReplyAction = "http://localhost/KcsIO/KcsIO/FinishJobResponse")]
    [FaultContractAttribute(typeof(ExternalInterface.ArgumentNullFault), Action = "http://localhost/KcsIO/KcsIO/FinishJobArgumentNullFaultFault", Name = "ArgumentNullFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.OtherFault), Action = "http://localhost/KcsIO/KcsIO/FinishJobOtherFaultFault", Name = "OtherFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.InvalidTransitionFault), Action = "http://localhost/KcsIO/KcsIO/FinishJobInvalidTransitionFaultFault", Name = "InvalidTransitionFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    FinishJobResponse FinishJob(FinishJobRequest request);

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/FinishJob", ReplyAction = "http://localhost/KcsIO/KcsIO/FinishJobResponse")]
    System.Threading.Tasks.Task<FinishJobResponse> FinishJobAsync(FinishJobRequest request);
    
    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/AbortJob", ReplyAction = "http://localhost/KcsIO/KcsIO/AbortJobResponse")]
    [FaultContractAttribute(typeof(ExternalInterface.OtherFault), Action = "http://localhost/KcsIO/KcsIO/AbortJobOtherFaultFault", Name = "OtherFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.ArgumentNullFault), Action = "http://localhost/KcsIO/KcsIO/AbortJobArgumentNullFaultFault", Name = "ArgumentNullFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.InvalidTransitionFault), Action = "http://localhost/KcsIO/KcsIO/AbortJobInvalidTransitionFaultFault", Name = "InvalidTransitionFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    AbortJobResponse AbortJob(AbortJobRequest request);

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/AbortJob", ReplyAction = "http://localhost/KcsIO/KcsIO/AbortJobResponse")]
    System.Threading.Tasks.Task<AbortJobResponse> AbortJobAsync(AbortJobRequest request);
    
    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/GetJobStatus", ReplyAction = "http://localhost/KcsIO/KcsIO/GetJobStatusResponse")]
    [FaultContractAttribute(typeof(ExternalInterface.ArgumentNullFault), Action = "http://localhost/KcsIO/KcsIO/GetJobStatusArgumentNullFaultFault", Name = "ArgumentNullFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    [FaultContractAttribute(typeof(ExternalInterface.OtherFault), Action = "http://localhost/KcsIO/KcsIO/GetJobStatusOtherFaultFault", Name = "OtherFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    GetJobStatusResponse GetJobStatus(GetJobStatusRequest request);

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/GetJobStatus", ReplyAction = "http://localhost/KcsIO/KcsIO/GetJobStatusResponse")]
    System.Threading.Tasks.Task<GetJobStatusResponse> GetJobStatusAsync(GetJobStatusRequest request);
    
    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/GetPrinterStatus", ReplyAction = "http://localhost/KcsIO/KcsIO/GetPrinterStatusResponse")]
    [FaultContractAttribute(typeof(ExternalInterface.OtherFault), Action = "http://localhost/KcsIO/KcsIO/GetPrinterStatusOtherFaultFault", Name = "OtherFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    GetPrinterStatusResponse GetPrinterStatus(GetPrinterStatusRequest request);

    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/GetPrinterStatus", ReplyAction = "http://localhost/KcsIO/KcsIO/GetPrinterStatusResponse")]
    System.Threading.Tasks.Task<GetPrinterStatusResponse> GetPrinterStatusAsync(GetPrinterStatusRequest request);
    
    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/GetPrinterInfo", ReplyAction = "http://localhost/KcsIO/KcsIO/GetPrinterInfoResponse")]
    [FaultContractAttribute(typeof(ExternalInterface.OtherFault), Action = "http://localhost/KcsIO/KcsIO/GetPrinterInfoOtherFaultFault", Name = "OtherFault", Namespace = "http://schemas.datacontract.org/2004/07/ExternalInterface")]
    GetPrinterInfoResponse GetPrinterInfo(GetPrinterInfoRequest request);
    
    [OperationContractAttribute(Action = "http://localhost/KcsIO/KcsIO/GetPrinterInfo", ReplyAction = "http://localhost/KcsIO/KcsIO/GetPrinterInfoResponse")]
    System.Threading.Tasks.Task<GetPrinterInfoResponse> GetPrinterInfoAsync(GetPrinterInfoRequest request);
}

namespace RalveVex
{
    class Program
    {
        private static byte[] startByte = new byte[10] { 0x53, 0x54, 0x41, 0x52, 0x54, 0x5F, 0x4C, 0x49, 0x4E, 0x45 };//START_LINE
        private static byte[] endByteLast = new byte[13] { 0x45, 0x4E, 0x44, 0x5F, 0x4C, 0x49, 0x4E, 0x45, 0x5F, 0x4C, 0x41, 0x53, 0x54 };//END_LINE_LAST
        private static byte[] endByte = new byte[8] { 0x45, 0x4E, 0x44, 0x5F, 0x4C, 0x49, 0x4E, 0x45 };//END_LINE
        private static byte[] ResetPrinterAbortByte = new byte[17] { 0x52, 0x65, 0x73, 0x65, 0x74, 0x50, 0x72, 0x69, 0x6E, 0x74, 0x65, 0x72, 0x41, 0x62, 0x6F, 0x72, 0x74 };//ResetPrinterAbort
        private static byte[] ResetPrinterByte = new byte[12] { 0x52, 0x65, 0x73, 0x65, 0x74, 0x50, 0x72, 0x69, 0x6E, 0x74, 0x65, 0x72 };//ResetPrinter
        private KcsIOClient m_proxi;
        private int m_nImageVerticalPixelCount = 0;
        localhost.KcsIO.JobHandle handle;
        private static int IndexOf(byte[] b1, int startPos, byte[] b2)
        {
            for (int l = startPos; l < b1.Length; l++)
            {
                int i = 0;
                for (int j = 0; j < b2.Length && l + j < b1.Length; j++)
                {
                    if (b1[l + j] != b2[j])
                    {
                        break;
                    }
                    i++;
                }
                if (i == b2.Length)
                {
                    return l;
                }
            }
            return -1;
        }
        private static void Memcpy(byte[] b1, int startPos, byte[] b2, int startPos2, int len2)
        {
            for (int i = startPos, j = startPos2, k = 0; i < b1.Length && j < b2.Length && k < len2; i++, j++, k++)
            {
                b1[i] = b2[j];
            }
        }
        private static void Memset(byte[] b1, int startPos, byte val)
        {
            for (int i = startPos; i < b1.Length; i++)
            {
                b1[i] = val;
            }
        }
        public static void Log(string logMessage)
        {
            if (File.Exists("C:\\temp\\logksyatem.log"))
            {
                FileInfo fiInfo = new FileInfo("C:\\temp\\logksyatem.log");
                if (fiInfo.Length > 10000000)
                {
                    File.Delete("C:\\temp\\logksyatem.log");
                }
            }
            if (Directory.Exists("C:\\temp"))
            {
                //Write the String to a File.
                File.AppendAllText("C:\\temp\\logksyatem.log", string.Format("{0}{1}", logMessage, Environment.NewLine));
            }
        }
        static void Main(string[] args)
        {
            string strCommandFile = "";
            string strSessionId = "";
            string ip = "192.168.1.186";
            int port = 9527;
            int Collate = 0;
            int JobCopyCount = 1;
            string JobDisplayName = "";
            string UserName = "";
            string PageDisplayName = "";
            int PageCopyCount = 1;
            int Media = 0;
            int ExitTray = 0;
            int FoldProgram = 0;
            int PrintMode = 0;
            int ImageDataFormat = 0;
            int ImageHorizontalPixelCount = 0;
            int ImageVerticalPixelCount = 0;
            int ImageHorizontalResolution = 0;
            int ImageVerticalResolution = 0;
            int ImageCompression = 0;
            Console.WriteLine("args: {0}", args);
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i].Equals("-CommandFile"))
                {
                    strCommandFile = args[i + 1];
                    strCommandFile = strCommandFile.Replace("\"", "");
                    Console.WriteLine("strCommandFile: {0}", strCommandFile);
                }
            }
            Program ralvevex = new Program();
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(strCommandFile);
            } catch (Exception ex)
            {
                Console.WriteLine("Error load xml file: {0}", ex.ToString());
                return ;
            }
            
            XmlElement root = doc.DocumentElement;
            ip = root.GetAttribute("ip");
            port = Convert.ToInt32(root.GetAttribute("port"));
            Collate = ((root.GetAttribute("Collate").CompareTo("true") == 0) ? 1 : 0);
            string ExtMediaType = root.GetAttribute("ExtMediaType");
            JobCopyCount = Convert.ToInt32(root.GetAttribute("JobCopyCount"));
            JobDisplayName = root.GetAttribute("JobDisplayName");
            string MediaType = root.GetAttribute("MediaType");
            string Tray = root.GetAttribute("Tray");
            UserName = root.GetAttribute("UserName");
            PageDisplayName = root.GetAttribute("PageDisplayName");
            PageCopyCount = Convert.ToInt32(root.GetAttribute("PageCopyCount"));
            Media = Convert.ToInt32(root.GetAttribute("Media"));
            ExitTray = Convert.ToInt32(root.GetAttribute("ExitTray"));
            FoldProgram = Convert.ToInt32(root.GetAttribute("FoldProgram"));
            PrintMode = Convert.ToInt32(root.GetAttribute("PrintMode"));
            ImageDataFormat = Convert.ToInt32(root.GetAttribute("ImageDataFormat"));
            ImageHorizontalPixelCount = Convert.ToInt32(root.GetAttribute("ImageHorizontalPixelCount"));
            ImageVerticalPixelCount = Convert.ToInt32(root.GetAttribute("ImageVerticalPixelCount"));
            ImageHorizontalResolution = Convert.ToInt32(root.GetAttribute("ImageHorizontalResolution"));
            ImageVerticalResolution = Convert.ToInt32(root.GetAttribute("ImageVerticalResolution"));
            ImageCompression = Convert.ToInt32(root.GetAttribute("ImageCompression"));
            Log(string.Format("ImageDataFormat={0}", root.GetAttribute("ImageDataFormat")));
            Log(string.Format("PageCopyCount={0}", PageCopyCount));
            Log(string.Format("JobCopyCount={0}", JobCopyCount));
            Log(string.Format("Collate={0}", Collate));
            Log(string.Format("Media={0}", Media));
            Log(string.Format("ExitTray={0}", ExitTray));
            Log(string.Format("FoldProgram={0}", FoldProgram));
            Log(string.Format("PrintMode={0}", PrintMode));
            strSessionId = root.GetAttribute("SessionId");
            if (ralvevex.Connect(ip, port) != 0)
            {
                bool resStart = ralvevex.StartJob(Collate, JobCopyCount, JobDisplayName, UserName);
                Log(string.Format("StartJob resStart={0}", resStart));
                if (resStart == true)
                {
                    if (ralvevex.StartPage(PageDisplayName, PageCopyCount, Media, ExitTray, FoldProgram, PrintMode, ImageDataFormat, ImageHorizontalPixelCount, ImageVerticalPixelCount, ImageHorizontalResolution, ImageVerticalResolution, ImageCompression) != 0)
                    {
                        int i = 0;
                        int maxWait = 3600;
                        int sequenceNumber = 0;
                        string strCommandFileName = "";
                        string strDataFileName = "";
                        string strStopFileName = "";
                        FileStream dataFile = null;
                        int maxBufferRead = 100000;
                        int bufferPosition = 0;
                        byte[] channelBuffer = new byte[maxBufferRead];
                        // Build the names of the files we will look for
                        strCommandFileName = Path.GetFileName(strCommandFile);
                        strDataFileName = strCommandFile;
                        strDataFileName = strDataFileName.Replace(strCommandFileName, "");
                        strDataFileName = strDataFileName + strSessionId + "_row.data";
                        strCommandFileName = Path.GetFileName(strCommandFile);
                        strStopFileName = strCommandFile;
                        strStopFileName = strStopFileName.Replace(strCommandFileName, "");
                        strStopFileName = strStopFileName + strSessionId + "_close.flag";
                        bool flagResetPrinter = false;
                        bool flagResetPrinterAbort = false;
                        while ((i < maxWait) && (flagResetPrinter == false))
                        {
                            // Look for the close flag before reading, so that the data written before it is still sent
                            bool flagClose = File.Exists(strStopFileName);
                            if (dataFile == null)
                            {
                                if (File.Exists(strDataFileName))
                                {
                                    try
                                    {
                                        dataFile = File.Open(strDataFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log(string.Format("ex={0}", ex));
                                    }
                                }
                                i++;
                                if (dataFile == null)
                                {
                                    if (flagClose)
                                    {
                                        break;
                                    }
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                            else
                            {
                                int bytesRead = 0;
                                try
                                {
                                    bytesRead = dataFile.Read(channelBuffer, 0, maxBufferRead - bufferPosition);
                                }
                                catch (Exception ex)
                                {
                                    Log(string.Format("bufferPosition={0} maxBufferRead={1} ex={2}", bufferPosition, maxBufferRead, ex));
                                }
                                if (bytesRead > 0)
                                {
                                    i = 0;
                                    int posCmp = IndexOf(channelBuffer, 0, ResetPrinterByte);
                                    if (posCmp != -1)
                                    {
                                        int posCmp2 = IndexOf(channelBuffer, 0, ResetPrinterAbortByte);
                                        if (posCmp2 != -1)
                                        {
                                            flagResetPrinterAbort = true;
                                            bytesRead = bytesRead - ResetPrinterAbortByte.Length;
                                        }
                                        else
                                        {
                                            bytesRead = bytesRead - ResetPrinterByte.Length;
                                        }
                                        flagResetPrinter = true;
                                    }
                                    byte[] channelBuffer1 = new byte[bytesRead];
                                    Memcpy(channelBuffer1, 0, channelBuffer, 0, bytesRead);
                                    ralvevex.SendData(channelBuffer1, bytesRead, sequenceNumber, flagResetPrinter);
                                    sequenceNumber++;
                                }
                                else if (flagClose)
                                {
                                    break;
                                }
                                else
                                {
                                    i++;
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                        }
                        if (flagResetPrinterAbort)
                        {
                            ralvevex.AbortJob();
                        }
                        else
                        {
                            ralvevex.FinishPage();
                            ralvevex.FinishJob();
                        }
                    }
                }
                ralvevex.Disconnect();
            }
        }

        public int Connect(string ip, int port)
        {
            int ret = 0;
            try
            {
                string strlocationUrl = string.Format("http://{0}:{1}/KcsIO/1.0.0.0/BasicHttp", ip, port);
                System.Uri baseAddress = new System.Uri(strlocationUrl);
                ServiceHost host = new ServiceHost(typeof(KcsIOClient), baseAddress);

                BasicHttpBinding httpBinding = new BasicHttpBinding();
                httpBinding.MessageEncoding = System.ServiceModel.WSMessageEncoding.Mtom;
                AddressHeader contractAddressHeader = AddressHeader.CreateAddressHeader("specialservice1", strlocationUrl, 1);
                AddressHeader[] headers = new AddressHeader[] { contractAddressHeader };
                EndpointIdentity serviceIdentity = EndpointIdentity.CreateUpnIdentity("BasicHttpBinding_KcsIO");
                EndpointAddress endpointAddress = new EndpointAddress(baseAddress, serviceIdentity, headers);

                m_proxi = new KcsIOClient(httpBinding, endpointAddress);
                m_proxi.Connect();
                ret = 1;
            }
            catch (Exception ex)
            {
                Log(string.Format("Connect ex={0}", ex.ToString()));
            }

            return ret;

        }
        public int Disconnect()
        {
            int ret = 0;
            try
            {
                m_proxi.Disconnect();
                ret = 1;
            }
            catch (Exception ex)
            {
                Log(string.Format("Disconnect ex={0}", ex.ToString()));
            }

            return ret;
        }
        public localhost.KcsIO.JobStatus GetJobStatus()
        {
            localhost.KcsIO.JobStatus jobStatusData = null;
            try
            {
                jobStatusData = m_proxi.GetJobStatus(handle);
            }
            catch (Exception ex)
            {
                Log(string.Format("GetJobStatus ex={0}", ex.ToString()));
            }
            return jobStatusData;
        }

        public bool StartJob(int Collate, int JobCopyCount, string JobDisplayName, string UserName)
        {
            bool ret = false;

            try
            {

                var setting = new localhost.KcsIO.JobCreationSetting();
                setting.AccountingItem1Name = string.Empty;
                setting.AccountingItem1Token = null;
                setting.AccountingItem2Name = string.Empty;
                setting.AccountingItem2Token = null;
                setting.Collate = (Collate == 0 ? false : true);
                setting.JobDisplayName = JobDisplayName;
                setting.JobSetCount = JobCopyCount;
                setting.Pin = string.Empty;
                setting.UserName = string.Empty;
                setting.UserToken = null;
                Log(string.Format("setting.Collate={0}", setting.Collate));
                Log(string.Format("setting.JobDisplayName={0}", setting.JobDisplayName));
                Log(string.Format("setting.JobSetCount={0}", setting.JobSetCount));
                Log(string.Format("setting.UserName={0}", setting.UserName));
                handle = m_proxi.StartJob(setting);
                Log(string.Format("StartJob handle={0} setting={1}", handle.Key, setting.ToString()));
                ret = true;

            }
            catch (Exception ex)
            {
                Log(string.Format("StartJob ex={0}", ex.ToString()));
            }
            return ret;
        }
        public int StartPage(string PageDisplayName, int PageCopyCount, int Media, int ExitTray, int FoldProgram, int PrintMode, int ImageDataFormat, int ImageHorizontalPixelCount, int ImageVerticalPixelCount, int ImageHorizontalResolution, int ImageVerticalResolution, int ImageCompression)
        {
            int ret = 0;
            try
            {
                localhost.KcsIO.PageCreationSetting setting = new localhost.KcsIO.PageCreationSetting();
                setting.ExitTray = ExitTray;
                setting.FoldingPresetId = FoldProgram;
                setting.ImageCompression = ImageCompression;
                setting.ImageDataFormat = ImageDataFormat;
                setting.ImageHorizontalPixelCount = ImageHorizontalPixelCount;
                setting.ImageHorizontalResolution = ImageHorizontalResolution;
                setting.ImageVerticalPixelCount = ImageVerticalPixelCount;
                setting.ImageVerticalResolution = ImageVerticalResolution;
                m_nImageVerticalPixelCount = ImageVerticalPixelCount;
                setting.MediaId = Media;
                setting.PageCopyCount = PageCopyCount;
                setting.PageDisplayName = PageDisplayName;
                setting.PrintMode = PrintMode;
                Log(string.Format("setting.ImageDataFormat={0}", setting.ImageDataFormat));
                Log(string.Format("setting.ImageHorizontalPixelCount={0}", setting.ImageHorizontalPixelCount));
                Log(string.Format("setting.ImageHorizontalResolution={0}", setting.ImageHorizontalResolution));
                Log(string.Format("setting.ImageVerticalPixelCount={0}", setting.ImageVerticalPixelCount));
                Log(string.Format("setting.ImageVerticalResolution={0}", setting.ImageVerticalResolution));
                Log(string.Format("setting.ImageCompression={0}", setting.ImageCompression));
                Log(string.Format("setting.MediaId={0}", setting.MediaId));
                Log(string.Format("setting.PageCopyCount={0}", setting.PageCopyCount));
                Log(string.Format("setting.PageDisplayName={0}", setting.PageDisplayName));
                Log(string.Format("setting.PrintMode={0}", setting.PrintMode));
                Log(string.Format("setting.ExitTray={0}", setting.ExitTray));
                Log(string.Format("setting.FoldingPresetId={0}", setting.FoldingPresetId));
                ret = (m_proxi.StartPage(handle, setting) == true) ? 1 : 0;
                Log(string.Format("StartPage res={0} setting={1}", ret, setting.ToString()));
            }
            catch (Exception ex)
            {
                Log(string.Format("StartPage ex={0}", ex.ToString()));
            }
            return ret;
        }
        public int SendData(byte[] data, int len, int sequenceNumber, bool endFlag)
        {
            int ret = 0;
            try
            {
                m_proxi.SendData(handle, data, sequenceNumber, endFlag);
                Log(string.Format("SendData sequenceNumber={0} endFlag={1} len={2}", sequenceNumber, endFlag, len));
            }
            catch (Exception ex)
            {
                Log(string.Format("SendData ex={0}", ex.ToString()));
            }
            return ret;
        }
        public int FinishPage()
        {
            int ret = 0;
            int maxError = 120;
            try
            {
                do {
                    ret = (m_proxi.FinishPage(handle, m_nImageVerticalPixelCount));
                    Log(string.Format("FinishPage res={0}", ret));
                    if (ret < 0)
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                } while ((ret < 0) && (maxError-- != 0));
            }
            catch (Exception ex)
            {
                Log(string.Format("FinishPage ex={0}", ex.ToString()));
            }
            return ret;
        }
        public bool  FinishJob()
        {
            bool ret = false;
            try
            {
                ret = m_proxi.FinishJob(handle);
                Log(string.Format("FinishJob res={0}", ret));
            }
            catch (Exception ex)
            {
                Log(string.Format("FinishJob ex={0}", ex.ToString()));
            }
            return ret;
        }
        public void AbortJob()
        {
            try
            {
                m_proxi.AbortJob(handle);
            }
            catch (Exception ex)
            {
                Log(string.Format("AbortJob ex={0}", ex.ToString()));
            }
        }
        public void AbortPage()
        {
            try
            {
                m_proxi.AbortPage(handle);
            }
            catch (Exception ex)
            {
                Log(string.Format("AbortPage ex={0}", ex.ToString()));
            }
        }
        public void KeepAlive()
        {
            try
            {
                m_proxi.KeepAlive();
            }
            catch (Exception ex)
            {
                Log(string.Format("KeepAlive ex={0}", ex.ToString()));
            }
        }
    }
}
