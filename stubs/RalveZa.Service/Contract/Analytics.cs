// Stand-in for the RalveZa service's analytics contract (RalveZa.Contract.Analytics), written from RalveZa.UI's callers.
namespace RalveZa.Contract.Analytics
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    public interface IAnalytics
    {
        WorkloadAnalysisInfo GetWorkloadAnalysisInfo();

        void StartWorkloadAnalysis(uint durationHours);

        void StopWorkloadAnalysis();

        bool IsWorkloadAnalysisRunning();

        DdvStatus GetDdvStatus();

        ProcessorInformation GetAllProcessorInformation();

        SystemInformation GetSystemInformation();

        /// <summary>
        /// Path of the workload report file (read with <see cref="WorkloadAnalysis.Deserialize"/>), or null.
        /// </summary>
        string GetWorkloadReport();

        List<SystemReport> GetSystemReports();

        SystemAnalysisInfo GetSystemAnalysisInfo();

        void StartSystemAnalysis(uint frequencyHours, uint reportCount);

        void StopSystemAnalysis();

        bool IsSystemAnalysisRunning();
    }

    public enum DdvStatus
    {
        Unavailable,
        Initializing,
        Connected,
        NotAcceptedByUser,
        Disabled
    }

    /// <summary>
    /// The last workload analysis: EndTime is DateTime.MaxValue while no report exists.
    /// </summary>
    public class WorkloadAnalysisInfo
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; } = DateTime.MaxValue;

        public uint Duration { get; set; }
    }

    /// <summary>
    /// The last system analysis: EndTime is DateTime.MaxValue while no report exists.
    /// </summary>
    public class SystemAnalysisInfo
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; } = DateTime.MaxValue;

        public uint ReportCount { get; set; }

        public uint ReportFrequency { get; set; }

        public uint GeneratedReportCount { get; set; }
    }

    /// <summary>
    /// One system (DDV) report: a local XML file and the period it covers.
    /// </summary>
    public class SystemReport
    {
        public string FilePath { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
    }

    public class SystemInformation
    {
        public string SystemName { get; set; }

        public string ServiceTag { get; set; }

        public string Processor { get; set; }

        public string Disk { get; set; }

        public string Memory { get; set; }

        public string Graphics { get; set; }
    }

    public class ProcessorInformation
    {
    }

    public enum WorkloadType
    {
        CPU,
        Disk,
        Memory,
        GPU
    }

    public enum WorkloadSeriesType
    {
        Utilization = 0,
        TurboResidency = 1,
        DiskRead = 2,
        DiskWrite = 3,
        PagesPerSecond = 4,
        GpuMemory = 5,
        GpuFanSpeed = 6,
        Temperature = 7
    }

    /// <summary>
    /// A workload report. The file is the XML serialization of this class (see SampleData/WorkloadReport.xml);
    /// times are minutes from the start of the analysis.
    /// </summary>
    [XmlRoot("WorkloadAnalysis")]
    public class WorkloadAnalysis
    {
        [XmlElement("Workload")]
        public List<Workload> Workloads { get; set; } = new List<Workload>();

        /// <summary>
        /// Reads the report file at <paramref name="filePath"/>; null when there is none.
        /// </summary>
        public static WorkloadAnalysis Deserialize(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return null;
            }

            using (var stream = File.OpenRead(filePath))
            {
                return (WorkloadAnalysis)new XmlSerializer(typeof(WorkloadAnalysis)).Deserialize(stream);
            }
        }
    }

    public class Workload
    {
        [XmlAttribute]
        public WorkloadType Type { get; set; }

        [XmlAttribute]
        public double MaxUtilization { get; set; }

        [XmlAttribute]
        public double AvgUtilization { get; set; }

        [XmlElement("Series")]
        public List<WorkloadSeries> DataSeries { get; set; } = new List<WorkloadSeries>();
    }

    public class WorkloadSeries
    {
        [XmlAttribute]
        public WorkloadSeriesType Type { get; set; }

        [XmlElement("Point")]
        public List<WorkloadUtilization> Utilizations { get; set; } = new List<WorkloadUtilization>();

        [XmlElement("Top")]
        public List<WorkloadTopProcesses> TopProcesses { get; set; } = new List<WorkloadTopProcesses>();
    }

    public class WorkloadUtilization
    {
        [XmlAttribute]
        public double Time { get; set; }

        [XmlAttribute]
        public double Utilization { get; set; }
    }

    public class WorkloadTopProcesses
    {
        [XmlAttribute]
        public double Time { get; set; }

        [XmlElement("Process")]
        public List<string> Processes { get; set; } = new List<string>();
    }
}
