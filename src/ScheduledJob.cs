/*
 * Scheduled job record exchanged as JSON with the scheduled jobs API: GetBackupJob reads one back
 * and UpsertBackupjob posts one. LastExecuted, Received and Completed are nullable, while
 * NextExecution and Requested default to DateTime.MinValue when missing.
 */
using System;

namespace BackupDownloader
{
    public class ScheduledJob
    {
        public string TenantId { get; set; }
        public string JobId { get; set; }
        public string Description { get; set; }
        public string RequestBody { get; set; }
        public string QueueName { get; set; }
        public DateTime? LastExecuted { get; set; }
        public DateTime NextExecution { get; set; }
        public bool Active { get; set; }
        public string DatePart { get; set; }
        public int Interval { get; set; }
        public string RequestId { get; set; }
        public string RequestedBy { get; set; }
        public DateTime Requested { get; set; }
        public DateTime? Received { get; set; }
        public DateTime? Completed { get; set; }
        public string ExecutedBy { get; set; }
        public string ErrorInfo { get; set; }
        public string Status { get; set; }
    }
}
