/*
 * Exposes only a 1-based inclusive page range of another paginator, renumbered from zero. The
 * constructor converts the range to zero-based indices and clamps the end to the inner page count
 * at that moment. Pages are fetched by offset, while size and source pass through.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

// ReSharper disable CheckNamespace

namespace VALLEVEX.Viewers.Reporting
{
    public class PageRangeDocumentPaginator : DocumentPaginator
    {
        private int pageFrom;
        private int pageTo;
        private DocumentPaginator m_paginator;

        public PageRangeDocumentPaginator(DocumentPaginator paginator, PageRange pageRange)
        {
            m_paginator = paginator;
            pageFrom = pageRange.PageFrom - 1;
            pageTo = pageRange.PageTo - 1;
            // For range 3–10 on a 6-page document, pageFrom is 2 and pageTo is 5, so PageCount is
            // 4.
            pageTo = Math.Min(pageTo, m_paginator.PageCount - 1);
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            // Page 0 here is inner page pageFrom.
            return m_paginator.GetPage(pageNumber + pageFrom);
        }

        public override bool IsPageCountValid
        {
            get { return true; }
        }

        public override int PageCount
        {
            get
            {
                // A start past the last page, or after the clamped end, gives zero pages rather
                // than a negative count.
                if (pageFrom > m_paginator.PageCount - 1)
                {
                    return 0;
                }
                if (pageFrom > pageTo)
                {
                    return 0;
                }
                return pageTo - pageFrom + 1;
            }
        }

        public override Size PageSize
        {
            get { return m_paginator.PageSize; }
            set { m_paginator.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return m_paginator.Source; }
        }
    }
}
