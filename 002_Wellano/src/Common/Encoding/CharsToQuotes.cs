using System;

namespace Wellano.Common.Encoding
{
    /// <summary>
    /// State machine that walks characters fed in chunks and cuts them into segments at each double
    /// quote, flipping between quoted and unquoted parts.
    /// </summary>
    internal class CharsToQuotes
    {
        private static readonly ArraySegment<char> emptySegment = new ArraySegment<char>(Array.Empty<char>(), 0, 0);
        private ArraySegment<char> chunk = emptySegment;
        private int segmentStart;

        /// <summary>Gets the stage of quotation scanning.</summary>
        public QuotationState State { get; private set; }

        /// <summary>
        /// Feeds the scanner with the next chunk, without applying any changes to its current segment.
        /// </summary>
        /// <param name="nextChunk">A chunk to process after the last known.</param>
        public void Feed(ArraySegment<char> nextChunk)
        {
            if (nextChunk.Array == null)
            {
                throw new ArgumentException("The underlying array of the segment must not be null.");
            }

            // Refuses a new chunk while part of the current one has not been scanned yet.
            if (chunk.Count > segmentStart)
            {
                throw new InvalidOperationException("Current chunk has not been fully processed yet");
            }

            // A chunk is accepted only in a NeedsData state; it resumes the same quote kind,
            // because a chunk boundary does not end the quote.
            State = State switch
            {
                QuotationState.NonQuoteNeedsData => QuotationState.NonQuote,
                QuotationState.QuoteNeedsData => QuotationState.Quote,
                _ => throw new InvalidOperationException($"Cannot accept next chunk in {State}")
            };
            chunk = nextChunk;
            segmentStart = 0;
        }

        /// <summary>The segment we are currently in.</summary>
        /// <remarks>
        /// Except <see cref="ArraySegment{T}.Offset" /> points to where we are in the scan. The ending quote, if the
        /// segment is an unquote segment, has been removed from the segment.
        /// </remarks>
        public ArraySegment<char> Segment = emptySegment;

        /// <summary>Ensures the FSM can transition.</summary>
        private void PrepareNextSegment()
        {
            switch (State)
            {
                case QuotationState.NonQuoteEnd:
                    // The quote just found opens a quoted segment.
                    State = QuotationState.Quote;
                    break;
                case QuotationState.QuoteEnd:
                    // The quote just found closes the quoted segment, so scanning goes back to
                    // unquoted text.
                    State = QuotationState.NonQuote;
                    break;
                case QuotationState.NonQuote:
                case QuotationState.Quote:
                    // Scanning plain text again without a quote in between is allowed only at the
                    // start of a fresh chunk.
                    if (segmentStart != 0)
                    {
                        throw new InvalidOperationException($"{State} requires fresh chunk");
                    }

                    break;
                default:
                    throw new InvalidOperationException($"Cannot transition from {State}");
            }
        }

        /// <summary>Updates <see cref="Segment" />.</summary>
        /// <param name="segmentEnd">Offset right after the last element of the given segment.</param>
        private void UpdateSegment(int segmentEnd)
        {
            var segmentCount = checked(segmentEnd - segmentStart);
            Segment = new ArraySegment<char>(chunk.Array, checked(chunk.Offset + segmentStart), segmentCount);
            // The extra 1 skips the quote that ended this segment; at the end of a chunk it moves
            // past the count, so Feed can accept the next chunk.
            segmentStart = checked(segmentStart + segmentCount + 1);
        }

        /// <summary>Updates internal state assuming that we reached the end of the chunk.</summary>
        private void FinalizeChunk()
        {
            State = State switch
            {
                QuotationState.NonQuote => QuotationState.NonQuoteNeedsData,
                QuotationState.Quote => QuotationState.QuoteNeedsData,
                _ => throw new InvalidOperationException($"Cannot transition from {State}")
            };
            // The rest of the chunk becomes the last segment, with no quote ending it.
            UpdateSegment(chunk.Count);
        }

        /// <summary>Updates <see cref="Segment" /> by scanning the current segment for the next.</summary>
        /// <remarks>
        /// In order to handle repeat expressions you need to explicitly call <see cref="NextSegment" /> until the
        /// state changes to *NeedsData. This is due to the fact that the existing implementation assumes the end of
        /// the segment is marked by a single expression. This is also the reason why you must call this function
        /// once before analyzing <see cref="Segment" />, since otherwise it will be an empty segment in the wrong kind
        /// of quote state.
        /// </remarks>
        public void NextSegment()
        {
            PrepareNextSegment();
            // Segment positions are kept relative to the chunk offset, while j indexes the
            // underlying array.
            var i = chunk.Offset;
            var currentCount = chunk.Count;
            var end = checked(i + currentCount);
            var currentArray = chunk.Array;
            var j = checked(segmentStart + i);

            while (end > j)
            {
                // A quote ends the segment that is open; a doubled quote gives an empty segment on
                // the next call.
                if ('"' == currentArray[j])
                {
                    State = State switch
                    {
                        QuotationState.NonQuote => QuotationState.NonQuoteEnd,
                        QuotationState.Quote => QuotationState.QuoteEnd,
                        _ => throw new InvalidOperationException($"Cannot transition from {State}")
                    };
                    UpdateSegment(checked(j - i));
                    return;
                }

                j = checked(j + 1);
            }

            FinalizeChunk();
        }
    }
}
