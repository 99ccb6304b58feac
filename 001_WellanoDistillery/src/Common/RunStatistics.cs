namespace Wellano.Distillery.Common {
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using Wellano.Common;
    using Wellano.Json;

    /// <summary>
    ///     Statistics about a single run.
    /// </summary>
    public sealed class RunStatistics : IJsonSerializable, IHasName {
        /// <summary>
        ///     Run start time in UTC.
        /// </summary>
        private DateTime? startedAt;

        /// <summary>
        ///     Run state.
        /// </summary>
        private RunState? state;

        /// <summary>
        ///     Duration.
        /// </summary>
        private TimeSpan? duration;

        /// <summary>
        ///     Rows extracted.
        /// </summary>
        private int? rowsCount;

        /// <summary>
        ///     ID of the process which performed the run.
        /// </summary>
        private int? processId;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RunStatistics" /> class.
        /// </summary>
        /// <remarks>
        ///     Constructor for deserializing only.
        /// </remarks>
        public RunStatistics() {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RunStatistics" /> class.
        /// </summary>
        /// <param name="startedAt">Run start (UTC or local).</param>
        /// <param name="process">The run process.</param>
        public RunStatistics(DateTime startedAt, Process process) {
            // Stored in UTC, so the Name getter's trailing "Z" holds whether the caller passed
            // local or UTC time.
            this.startedAt = startedAt.ToUniversalTime();
            state = RunState.Running;
            // A null process leaves processId unset, so GetProcess returns null for this run.
            processId = process?.Id;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RunStatistics" /> class.
        /// </summary>
        /// <param name="name">The run name.</param>
        public RunStatistics(string name) {
            // The Name setter parses the name into startedAt. A name that is not in the exact Name
            // format throws FormatException here.
            Name = name;
        }

        /// <summary>
        ///     Gets or sets run name.
        /// </summary>
        /// <value>Run name.</value>
        /// <remarks>
        ///     The name must be in special format <c>yyyyMMdd'T'HHmmss'.'fff'Z'</c>. Thus the setter can be only used right after
        ///     object constructions.
        /// </remarks>
        // ReSharper disable once UnusedMember.Global - getter is used for serialization
        public string Name {
            // Throws InvalidOperationException if startedAt was never set, as after the
            // parameterless constructor before Name or StartedAt is assigned. Example: a run
            // started at 14:30:05.123 UTC on 2 March 2020 gives "20200302T143005.123Z".
            get => startedAt.Value.ToString("yyyyMMdd'T'HHmmss'.'fff'Z'", CultureInfo.InvariantCulture);
            // AssumeUniversal followed by ToUniversalTime reads the digits as UTC, so Name written
            // and read back returns the same instant.
            set => startedAt = DateTime.ParseExact(value, "yyyyMMdd'T'HHmmss'.'fff'Z'", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).ToUniversalTime();
        }

        /// <summary>
        ///     Gets run start time in UTC.
        /// </summary>
        public DateTime StartedAt {
            // Throws InvalidOperationException when no start time has been set.
            get => startedAt.Value;
            set => startedAt = value;
        }

        /// <summary>
        ///     Gets run duration.
        /// </summary>
        /// <remarks>
        ///     If the run is still ongoing, the duration is calculated dynamically according to current time and start time.
        ///     Otherwise, if the run has ended, the duration is fixed.
        /// </remarks>
        public TimeSpan Duration => duration ?? (RunState.Running == State ? DateTime.UtcNow - startedAt.Value : TimeSpan.Zero);

        /// <summary>
        ///     Gets or sets run state.
        /// </summary>
        public RunState State {
            // Unknown is stored as null, which also keeps it out of the serialized state.
            get => state ?? RunState.Unknown;
            private set {
                //(re)set even if the value was not changed
                switch (value) {
                    case RunState.Unknown:
                        // Returns before the assignment below, so Unknown clears the stored state.
                        state = null;
                        return;
                    case RunState.FinishedErrors:
                    case RunState.FinishedNoErrors:
                        // A finished run no longer has a live process, so GetProcess returns null
                        // afterwards.
                        processId = null;
                        break;
                }

                state = value;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this run represents completed run.
        /// </summary>
        /// <value>
        ///     <see langword="true" /> if the run is completed (regardless if it was successful or not); otherwise,
        ///     <see langword="false" />.
        /// </value>
        public bool IsFinished => RunState.FinishedErrors == state || RunState.FinishedNoErrors == state;

        /// <summary>
        ///     Gets or sets the rows count.
        /// </summary>
        /// <value>The rows count.</value>
        public int RowsCount {
            // Zero and "not set" share the null representation, so a zero count is left out of the
            // JSON.
            get => rowsCount ?? default(int);
            set => rowsCount = value == 0 ? (int?) null : value;
        }

        /// <summary>
        ///     Gets the process which performed this run.
        /// </summary>
        /// <returns>Process or <see langword="null" /> if the process was not found (e.g. because it already ended).</returns>
        public Process GetProcess() {
            if (!processId.HasValue) {
                return null;
            }

            try {
                // The ID may already belong to a different process if the original has ended and
                // the ID was reused.
                return Process.GetProcessById(processId.Value);
            } catch (ArgumentException) {
                // "Process with specified ID is not running", see https://msdn.microsoft.com/en-us/library/system.diagnostics.process.getprocessbyid.aspx
                return null;
            }
        }

        /// <summary>
        ///     Creates a new run statistics for run not present in statistics and update it forcibly every time it happens.
        /// </summary>
        /// <param name="name">Name of the run.</param>
        /// <returns>New instance with state set to <seealso cref="RunState.NotAvailable" />.</returns>
        public static RunStatistics NewFakeRunForServerLogViewer(string name) {
            // This object initializer runs after the name constructor, so startedAt comes from the
            // parsed name and processId stays null.
            return new RunStatistics(name) {
                State = RunState.NotAvailable
            };
        }

        /// <summary>
        ///     Creates a new run statistics by converting legacy data from old (pre Distillery 2.0) <c>xtrmon.txt</c> file and
        ///     <c>xtr*.log</c> file.
        /// </summary>
        /// <param name="timestamp">Run starting timestamp in local time (and without trailing "<c>Z</c>": <c>yyyyMMdd'T'HHmmss'.'fff</c>).</param>
        /// <param name="state">Run state.</param>
        /// <param name="rowsCount">Rows count.</param>
        public static RunStatistics FromLegacyData(DateTime timestamp, RunState state, int rowsCount) {
            // The process is passed as null, so legacy runs never report a process.
            return new RunStatistics(timestamp, null) {
                State = state,
                RowsCount = rowsCount
            };
        }

        /// <summary>
        ///     Marks the end of this run.
        /// </summary>
        /// <param name="successful">If set to <see langword="true" />, the run has successfully necessarily.</param>
        public void SetFinished(bool successful) {
            // Throws if startedAt was never set.
            duration = DateTime.UtcNow - startedAt.Value;
            // If the clock went backwards, the duration is dropped. Duration then reports zero
            // once the state is finished.
            if (TimeSpan.Zero > duration) {
                // A null duration is skipped by WriteDuration, so no negative value is persisted.
                duration = null;
            }

            // Setting the state last also clears processId, through the State setter.
            State = successful ? RunState.FinishedNoErrors : RunState.FinishedErrors;
        }

        /// <summary>
        ///     Sets the killed.
        /// </summary>
        public void SetKilled() => State = RunState.FinishedErrors;

        /// <summary>
        ///     Deserializes this object graph from the given JSON reader.
        /// </summary>
        /// <param name="reader">The reader. Must not be <see langword="null" />.</param>
        /// <returns>
        ///     <see langword="true" /> if deserialization was a success; <see langword="false" /> when this object type is
        ///     <see langword="null" />.
        /// </returns>
        /// <exception cref="JsonDataException">Error when deserializing.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="reader" /> is <see langword="null" />.</exception>
        /// <remarks>
        ///     This method is used when a hand-tuned implementation is wanted. Please also see <see cref="WriteJson" />.<br />
        ///     Auto-generation of serialization code is available through tools like JsonGenerator.<br />
        /// </remarks>
        public bool ReadJson(JsonReader reader) {
            if (reader == null) {
                throw new ArgumentNullException(nameof(reader));
            }

            // A JSON null in place of the object returns false and leaves this instance unchanged.
            if (!reader.ReadObjectStart()) {
                return false;
            }

            // The start time is not read from the body. The name carries it, so the caller must
            // set Name before or after this call.
            for (string name; null != (name = reader.ReadName());) {
                switch (name) {
                    case "duration":
                        duration = reader.ReadDuration();
                        break;
                    case "rowsCount":
                        // Goes through the property so that a stored 0 becomes null again.
                        RowsCount = reader.ReadInt32();
                        break;
                    case "state":
                        // Goes through the setter, so a finished state also clears any processId
                        // already read. A later "processId" key can set it again.
                        State = reader.ReadEnum<RunState>();
                        break;
                    case "processId":
                        processId = reader.ReadInt32();
                        break;
                    default:
                        // Unknown keys are skipped so that newer files still load.
                        reader.Skip();
                        break;
                }
            }

            return true;
        }

        /// <summary>
        ///     Serializes this object graph into the given JSON writer.
        /// </summary>
        /// <param name="writer">The writer. Must not be <see langword="null" />.</param>
        /// <exception cref="ArgumentNullException"><paramref name="writer" /> is <see langword="null" />.</exception>
        /// <remarks>
        ///     This method is used when a hand-tuned implementation is wanted. Please also see <see cref="ReadJson" />.<br />
        ///     Auto-generation of serialization code is available through tools like JsonGenerator.<br />
        /// </remarks>
        public void WriteJson(JsonWriter writer) {
            if (writer == null) {
                throw new ArgumentNullException(nameof(writer));
            }

            writer.WriteObjectStart();
            writer.WriteDuration("duration", duration);
            writer.Write("rowsCount", rowsCount);
            // The cast boxes the nullable value. A null state boxes to null.
            writer.Write("state", (Enum) state);
            writer.Write("processId", processId);
            writer.WriteObjectEnd();
        }
    }
}
