using System;
using System.Globalization;
using System.Text;
using DynamicExpresso;

namespace XtractKernel.Scripting
{
    /// <summary>
    /// Evaluates the script parts of a text: each "#{expression}#" is replaced by the value of the C#
    /// expression, evaluated with the variables that InitializeInternal sets.
    /// </summary>
    public class XtractScriptEvaluator
    {
        private const string ScriptStart = "#{";
        private const string ScriptEnd = "}#";

        protected Interpreter Interpreter { get; private set; }

        /// <summary>
        /// Starts a new interpreter with this evaluator's variables.
        /// </summary>
        public XtractScriptEvaluator Initialize()
        {
            InitializeInternal();
            return this;
        }

        protected virtual void InitializeInternal()
        {
            Interpreter = new Interpreter();
        }

        /// <exception cref="XtractScriptEvaluatorException">A script part is not closed or fails.</exception>
        public string Eval(string text)
        {
            var result = new StringBuilder();
            int position = 0;
            for (int start; 0 <= (start = text.IndexOf(ScriptStart, position, StringComparison.Ordinal));)
            {
                int end = text.IndexOf(ScriptEnd, start + ScriptStart.Length, StringComparison.Ordinal);
                if (end < 0)
                {
                    throw new XtractScriptEvaluatorException($"Script part at position {start} is not closed by '{ScriptEnd}'");
                }

                string expression = text.Substring(start + ScriptStart.Length, end - start - ScriptStart.Length);
                object value;
                try
                {
                    value = Interpreter.Eval(expression);
                }
                catch (Exception exception)
                {
                    throw new XtractScriptEvaluatorException($"Script '{expression}' failed: {exception.Message}", exception);
                }

                result.Append(text, position, start - position).Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                position = end + ScriptEnd.Length;
            }

            return result.Append(text, position, text.Length - position).ToString();
        }
    }

    public sealed class XtractScriptEvaluatorException : Exception
    {
        public XtractScriptEvaluatorException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
