/*
 * View models for a tenant's service history. TenantServiceHistory groups a tenant's identifying
 * details with its list of ServiceHistoryItem entries. Each item records one job run: who ran it,
 * when, why, extra detail and the customer approver. Display attributes supply the label for each
 * field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BackupDownloader
{
    public class TenantServiceHistory
    {
        [Display(Name = "Tenant Id")]
        public string TenantId { get; set; }

        [Display(Name = "Tenant Name")]
        public string TenantName { get; set; }

        [Display(Name = "API Key")]
        public string ApiKey { get; set; }

        [Display(Name = "Number of Users")]
        public int NumberOfUsers { get; set; }

        [Display(Name = "Client Key")]
        public string ClientKey { get; set; }

        public List<ServiceHistoryItem> Items { get; set; }

        public string HistoryDisplay { get; set; }
    }

    public class ServiceHistoryItem
    {
        [Display(Name = "Tenant Id")]
        public string TenantId { get; set; }

        [Display(Name = "Job Type")]
        public string JobType { get; set; }

        [Display(Name = "Run By")]
        public string RunBy { get; set; }

        /// <summary>
        /// Not nullable, so an entry deserialized without a date gets DateTime.MinValue.
        /// </summary>
        [Display(Name = "Date")]
        public DateTime RunDate { get; set; }

        [Display(Name = "Reason Code")]
        public string ReasonCode { get; set; }

        [Display(Name = "Additional Detail")]
        public string DetailName { get; set; }

        [Display(Name = "Customer Approver")]
        public string TenantApprove { get; set; }
    }
}
