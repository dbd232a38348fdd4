/*
 * Runs a message through pluggable handler chains for the interceptor's two entry points.
 * Preprocess wraps the message properties in a filter task and offers it to the subclass filters,
 * followed by a catch-all default. Process wraps the full context in a processor task and offers
 * it to the same filters, adapted, followed by the subclass processors. Both go through
 * HandleTask, which turns any exception into a logged error and returns the task's preset default
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Common.XmlSerialization;

namespace BusinessRules.Scanning
{
	/// <summary>
	/// Base processor class for different transport types.
	/// </summary>
	public abstract class MessageProcessor<TMessage> : InterceptorContext.IMessageProcessor
		where TMessage : class, InterceptorContext.IMessage, new()
	{
		public string ExceptionMessageFormat { get; set; }

		/// <param name="xmlSerializerProvider">The xml serializer provider.</param>
		/// <param name="logger">Logger to log processing events.</param>
		protected MessageProcessor(IXmlSerializerProvider xmlSerializerProvider, IComponentLogger<MessageProcessorEvents> logger)
		{
			AdvancedGuard.CheckValuesNotNull(new {xmlSerializerProvider, logger});
			_xmlSerializerProvider = xmlSerializerProvider;
			_logger = logger;
		}

		protected abstract IEnumerable<IHandler<PreprocessFilterTask<TMessage>>> GetFilters();

		protected abstract IEnumerable<IHandler<ProcessorTask<TMessage>>> GetProcessors();

		public InterceptorContext.ProcessResult Process(InterceptorContext.MessageContext context)
		{
			_logger.Write(MessageProcessorEvents.MessageProcessingStarted);
			// The fallback result is returned only if handling throws; it leaves the content
			// unchanged and reports failure.
			var task =
				new ProcessorTask<TMessage>(context, _xmlSerializerProvider)
				{
					DefaultResult = new InterceptorContext.ProcessResult
					                {
					                	UpdateContent = false,
					                	Failed = true,
					                	ResultCore = EmptyResultCore
					                }
				};
			var result = HandleTask<InterceptorContext.ProcessResult, ProcessorTask<TMessage>>(task, GetProcessorChain);
			// Because the fallback result has Failed set, an exception in the chain ends up logged
			// here as MessageProcessingFailed.
			_logger.Write(result.Failed ? MessageProcessorEvents.MessageProcessingFailed : MessageProcessorEvents.MessageProcessingSucceeded);
			return result;
		}
		public InterceptorContext.PreprocessResult Preprocess(InterceptorContext.MessagePropertySet propertySet)
		{
			// If filtering throws, the fallback still asks for processing, so the message goes on
			// to Process.
			var task = new PreprocessFilterTask<TMessage>(propertySet, _xmlSerializerProvider)
			           	{
			           		DefaultResult = new InterceptorContext.PreprocessResult
			           		                	{
			           		                		IsProcessNeeded = true,
			           		                		ResultCore = EmptyResultCore
			           		                	}
			           	};
			return HandleTask<InterceptorContext.PreprocessResult, PreprocessFilterTask<TMessage>>(task, GetFilterChain);
		}
		private TResult HandleTask<TResult, TTask>(TTask taskToHandle,
			Func<IEnumerable<IHandler<TTask>>> handlersGetter) where TTask : CoreTask<TMessage, TResult>
		{
			try
			{
				// The first handler that can handle the task handles it; the task then supplies the result.
				var task = handlersGetter().Process(taskToHandle);
				return task.GetResult();
			}
			catch (Exception exception)
			{
				var message = Guard.GetNotNull(
					Guard.GetNotNull(taskToHandle, "taskToHandle").Message, "message");
				// The format receives the subject as {0}, the exception as {1}, the sender as {2},
				// all recipient addresses as {3} and the submit time as {4}. When
				// ExceptionMessageFormat is unset, an empty text is logged.
				_logger.Write(EventSeverity.Error, string.Format(ExceptionMessageFormat ?? string.Empty, message.Subject, exception,
					message.From, message.AllRecipientEmailAddresses, message.SubmitTime));
				return taskToHandle.DefaultResult;
			}
		}
		private IEnumerable<IHandler<PreprocessFilterTask<TMessage>>> GetFilterChain()
		{
			// DefaultPreprocessor is appended last because its CanHandle accepts any task.
			return GetFilters().Concat(new IHandler<PreprocessFilterTask<TMessage>>[] { new DefaultPreprocessor() });
		}
		private IEnumerable<IHandler<ProcessorTask<TMessage>>> GetProcessorChain()
		{
			// The filters are wrapped so they also apply at Process time. DefaultPreprocessor is
			// not part of this chain, and GetFilters is called again on each request.
			var filters = GetFilters().
				Select(preprocessor =>
				new FilterToProcessorAdapter(preprocessor, _xmlSerializerProvider));
			return filters.Concat(GetProcessors());
		}

		private static InterceptorContext.ResultCore EmptyResultCore
		{
			// A new instance is built on each read, so no two results share a ResultCore. Action
			// takes the enum's default value and no properties are marked modified.
			get { return new InterceptorContext.ResultCore {Action = default(InterceptorContext.FilterAction), ModifiedProperties = InterceptorContext.MessagePropertySet.EmptySet}; }
		}

		private readonly IXmlSerializerProvider _xmlSerializerProvider;
		private readonly IComponentLogger<MessageProcessorEvents> _logger;

		private class DefaultPreprocessor : IHandler<PreprocessFilterTask<TMessage>>
		{
			public bool CanHandle(PreprocessFilterTask<TMessage> task)
			{
				return true;
			}

			public void Handle(PreprocessFilterTask<TMessage> task)
			{
				task.IsProcessNeeded = true;
			}
		}

		private class FilterToProcessorAdapter : IHandler<ProcessorTask<TMessage>>
		{
			public FilterToProcessorAdapter(IHandler<PreprocessFilterTask<TMessage>> preprocessor,
				IXmlSerializerProvider xmlSerializerProvider)
			{
				_preprocessor = Guard.GetNotNull(preprocessor, "preprocessor");
				_xmlSerializerProvider = xmlSerializerProvider;
			}

			public bool CanHandle(ProcessorTask<TMessage> task)
			{
				// A throwaway filter task is built from the processor task's properties only to
				// ask the wrapped filter.
				return _preprocessor.CanHandle(new PreprocessFilterTask<TMessage>(task.Properties, _xmlSerializerProvider));
			}

			public void Handle(ProcessorTask<TMessage> task)
			{
				var context = new PreprocessFilterTask<TMessage>(task.Properties, _xmlSerializerProvider);
				_preprocessor.Handle(context);
				// Only Action flows back to the processor task. Any other change the filter makes
				// to its own task, such as IsProcessNeeded, is dropped.
				task.Action = context.Action;
			}

			private readonly IHandler<PreprocessFilterTask<TMessage>> _preprocessor;
			private readonly IXmlSerializerProvider _xmlSerializerProvider;
		}
	}
}
