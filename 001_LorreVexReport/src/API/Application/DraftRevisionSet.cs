/*
 * Holds the four draft and revision pairs that ConfiguratorFileExporter passes, in this order, to
 * the preview master lookup.
 */
using System;

namespace LorreVex.Report.API.Application
{
    public class DraftRevisionSet
    {
        public DraftRevision Validation { get; set; }
        public DraftRevision ExtractionForFirstModel { get; set; }
        public DraftRevision ExtractionForSecondModel { get; set; }
        public DraftRevision CustomizeUtility { get; set; }
    }

    public class DraftRevision
    {
        public Guid DraftId { get; set; }
        public int Revision { get; set; }
    }
}
