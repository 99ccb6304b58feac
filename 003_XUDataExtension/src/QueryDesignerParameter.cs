/*
 * Combines a command-text parameter and a runtime parameter that describe the same parameter into
 * one object. Name, Description, Type and Default are read from the runtime side. Behavior and
 * Value read and write through to the command-text side, and validation goes to it too.
 */
using System;

namespace XUDataExtension
{
	public class QueryDesignerParameter
	{
		private readonly CommandTextParameter commandTextParameter;
		private readonly XuRuntimeParameter runtimeParameter;

		public string Name { get => runtimeParameter.Name; }
		public string Description { get => runtimeParameter.Description; }
		public string Type { get => runtimeParameter.Type; }
		public string Default { get => runtimeParameter.Default; }

		public ParameterBehavior Behavior
		{
			get => commandTextParameter.Behavior;
			set => commandTextParameter.Behavior = value;
		}

		public string Value
		{
			get => commandTextParameter.Value;
			set => commandTextParameter.Value = value;
		}

		public QueryDesignerParameter(CommandTextParameter commandText, XuRuntimeParameter runtime)
		{
			// The constructor rejects a mismatched pair, checking Name before Type, so the getters
			// can treat both sides as one parameter.
			if (commandText.Name != runtime.Name)
				throw new Exception($"Both parameters must have the same Name, but encountered: '{commandText.Name}' in commandText and '{runtime.Name}' in runtime");
			if (commandText.Type != runtime.Type)
				throw new Exception($"Both parameters must have the same Type, but encountered: '{commandText.Type}' in commandText and '{runtime.Type}' in runtime");
			commandTextParameter = commandText;
			runtimeParameter = runtime;
		}

		public void Validate(string newValue = null) => commandTextParameter.Validate(newValue);
	}
}
