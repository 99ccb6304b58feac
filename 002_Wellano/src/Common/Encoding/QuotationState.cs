namespace Wellano.Common.Encoding
{
    /// <summary>
    /// Stage of CharsToQuotes: inside or outside a quote, at a quote that ends the segment, or at
    /// the end of a chunk waiting for the next one.
    /// </summary>
    internal enum QuotationState
    {
        NonQuoteNeedsData = 0,
        NonQuote,
        NonQuoteEnd,
        QuoteNeedsData,
        Quote,
        QuoteEnd
    }
}
