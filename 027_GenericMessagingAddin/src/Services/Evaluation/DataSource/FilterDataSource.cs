/*
 * Supplies the values that message filters evaluate. SmbRole and CustomTags are read through the
 * SelfSelectAgent config on each access, and Segment comes from the SegmentAgent singleton. The
 * message history, dates, transaction agent and message id are set by the caller.
 */
using System;
using System.Collections.Generic;
using GenericMessagingAddin.Services.Repositories.Transaction;
using Evritra.VantageService.Utilities.Jsonlogic.Model;

namespace GenericMessagingAddin.Services.Evaluation.DataSource
{
    public class FilterDataSource : DefaultFilterData
    {
        private readonly SelfSelectAgent _selfSelectAgent;
        public FilterDataSource()
        {
            _selfSelectAgent = SelfSelectAgent.GetInstance();
        }
        public string SmbRole => _selfSelectAgent.GetConfig().SmbRole;
        public string Segment => SegmentAgent.GetInstance().Segment;
        /// <summary>
        /// Null when no customtags entry exists; "a,b" splits into ["a","b"] with no trimming of
        /// spaces.
        /// </summary>
        public string[] CustomTags => _selfSelectAgent.GetConfig().CustomTags?.Split(',');
        public IEnumerable<TransactionItem> MessageHistory { get; set; }
        public DateTimeOffset OobeDateTime { get; set; }
        public string MessageCreateDate { get; set; }
        public IMessageTransactionAgent TransactionAgent { get; set; }
        public Guid MessageId { get; set; }
    }
}
