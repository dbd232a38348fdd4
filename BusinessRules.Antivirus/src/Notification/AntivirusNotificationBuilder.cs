/*
 * Builds an HTML notification email about an antivirus scan. The subject template is filled only
 * from a per-message entity value provider. The body template is filled from that same provider
 * plus scan-specific placeholders. Every placeholder value is a Func<string>, so counts and object
 * lists are computed when their key's value is requested, not when the dictionary is built. Each
 * listed object is rendered from an item template against a small per-object provider. The
 * rendered items are then wrapped, one by one, in a numbered bullet template and concatenated.
 * NotificationTemplateStrings carries all the templates and labels, and the constructor requires
 * every one to pass Guard.CheckNotEmpty.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.Mailing;
using Enterprise.Notifications;
using Enterprise.Notifications.Notifiers;
using Enterprise.Notifications.Providers;
using Enterprise.Notifications.Transformation;

#endregion

namespace BusinessRules.Antivirus.Notification
{
    /// <summary>
    /// Immutable bundle of the templates and fixed labels used by AntivirusNotificationBuilder. The
    /// setters are private and are assigned only in the constructor, so the values cannot change
    /// after construction.
    /// </summary>
    public sealed class NotificationTemplateStrings
    {
        public NotificationTemplateStrings
            (string subjectTemplate,
                string bodyTemplate,
                string infectedItemTemplate,
                string suspectedItemTemplate,
                string corruptedItemTemplate,
                string protectedItemTemplate,
                string deletedItemTemplate,
                string cleanedItemTemplate,
                string listBulletTemplate,
                string quarantinePositiveString,
                string quarantineNegativeString,
                string blockString,
                string deleteString,
                string passString,
                string deletedObjectListString,
                string cleanedObjectListString
            )
        {
            // All sixteen arguments are checked before any property is assigned, so a failing
            // argument is reported before the object holds any of the values.
            Guard.CheckNotEmpty(subjectTemplate, "subjectTemplate");
            Guard.CheckNotEmpty(bodyTemplate, "bodyTemplate");
            Guard.CheckNotEmpty(infectedItemTemplate, "infectedItemTemplate");
            Guard.CheckNotEmpty(suspectedItemTemplate, "suspectedItemTemplate");
            Guard.CheckNotEmpty(corruptedItemTemplate, "corruptedItemTemplate");
            Guard.CheckNotEmpty(protectedItemTemplate, "protectedItemTemplate");
            Guard.CheckNotEmpty(deletedItemTemplate, "deletedItemTemplate");
            Guard.CheckNotEmpty(cleanedItemTemplate, "cleanedItemTemplate");
            Guard.CheckNotEmpty(listBulletTemplate, "listBulletTemplate");
            Guard.CheckNotEmpty(quarantinePositiveString, "quarantinePositiveString");
            Guard.CheckNotEmpty(quarantineNegativeString, "quarantineNegativeString");
            Guard.CheckNotEmpty(blockString, "blockString");
            Guard.CheckNotEmpty(deleteString, "deleteString");
            Guard.CheckNotEmpty(passString, "passString");
            Guard.CheckNotEmpty(deletedObjectListString, "deletedObjectListString");
            Guard.CheckNotEmpty(cleanedObjectListString, "cleanedObjectListString");
            this.SubjectTemplate = subjectTemplate;
            this.BodyTemplate = bodyTemplate;
            this.InfectedItemTemplate = infectedItemTemplate;
            this.SuspectedItemTemplate = suspectedItemTemplate;
            this.CorruptedItemTemplate = corruptedItemTemplate;
            this.ProtectedItemTemplate = protectedItemTemplate;
            this.DeletedItemTemplate = deletedItemTemplate;
            this.CleanedItemTemplate = cleanedItemTemplate;
            this.ListBulletTemplate = listBulletTemplate;
            this.QuarantinePositiveString = quarantinePositiveString;
            this.QuarantineNegativeString = quarantineNegativeString;
            this.BlockString = blockString;
            this.DeleteString = deleteString;
            this.PassString = passString;
            this.DeletedObjectListString = deletedObjectListString;
            this.CleanedObjectListString = cleanedObjectListString;
        }
        public string SubjectTemplate { get; private set; }
        public string BodyTemplate { get; private set; }
        public string InfectedItemTemplate { get; private set; }
        public string SuspectedItemTemplate { get; private set; }
        public string CorruptedItemTemplate { get; private set; }
        public string ProtectedItemTemplate { get; private set; }
        public string DeletedItemTemplate { get; private set; }
        public string CleanedItemTemplate { get; private set; }
        public string ListBulletTemplate { get; private set; }
        /// <summary>
        /// Exactly one of these two strings becomes QUARANTINE_STATUS, chosen by
        /// context.WasBackuped.
        /// </summary>
        public string QuarantinePositiveString { get; private set; }
        public string QuarantineNegativeString { get; private set; }
        /// <summary>
        /// These three labels are what FilterAction2String returns for Block, Delete and Pass.
        /// </summary>
        public string BlockString { get; private set; }
        public string DeleteString { get; private set; }
        public string PassString { get; private set; }
        /// <summary>
        /// This header text is prepended to the deleted or cleaned list only when that list has at
        /// least one object; otherwise the placeholder is empty.
        /// </summary>
        public string DeletedObjectListString { get; private set; }
        public string CleanedObjectListString { get; private set; }
    }

    /// <summary>
    /// CreateMessage is the entry point. Subclasses can add body placeholders by overriding
    /// CreateMessageBodyTransformationValueProvider and adding keys to the dictionary the base
    /// returns.
    /// </summary>
    public class AntivirusNotificationBuilder<TMessage> : IAntivirusNotificationBuilder<TMessage>
        where TMessage : InterceptorContext.IMessage
    {
        /// <summary>
        /// Keys offered only inside GenerateList's bullet template: INDEX is the 1-based position,
        /// INDEX0 the 0-based position, and ITEM the already rendered item text.
        /// </summary>
        private const string Index = "INDEX";
        private const string ZeroIndex = "INDEX0";
        private const string Item = "ITEM";
        /// <summary>
        /// Keys offered to the body template by CreateMessageBodyTransformationValueProvider,
        /// alongside whatever the base message provider supplies.
        /// </summary>
        private const string DeletedList = "DELETED_LIST";
        private const string DeletedCount = "DELETED_COUNT";
        private const string CleanedList = "CLEANED_LIST";
        private const string CleanedCount = "CLEANED_COUNT";
        private const string CumulativeList = "CUMULATIVE_LIST";
        private const string QuarantineStatus = "QUARANTINE_STATUS";
        private const string FilterAction = "FILTER_ACTION";
        /// <summary>
        /// Keys offered to item templates by the per-object providers. OBJECT_VIRUS_NAME exists
        /// only for infected and suspected objects.
        /// </summary>
        private const string ObjectName = "OBJECT_NAME";
        private const string ObjectVirusName = "OBJECT_VIRUS_NAME";
        /// <summary>
        /// Inside the body, SUBJECT resolves to context.OriginalSubject, not to the generated
        /// notification subject.
        /// </summary>
        private const string Subject = "SUBJECT";

        private readonly ITemplateTransformator _templateTransformator;
        private readonly IAntivirusMessageEntityValueProviderFactory<TMessage> _entityValueProviderFactory;
        private readonly NotificationTemplateStrings _notificationTemplateStrings;

        public AntivirusNotificationBuilder
            (ITemplateTransformator templateTransformator,
                IAntivirusMessageEntityValueProviderFactory<TMessage> entityValueProviderFactory,
                NotificationTemplateStrings notificationTemplateStrings)
        {
            // All three dependencies are checked for null in one call before any field is set.
            AdvancedGuard.CheckValuesNotNull
                (templateTransformator, entityValueProviderFactory, notificationTemplateStrings);
            _templateTransformator = templateTransformator;
            _entityValueProviderFactory = entityValueProviderFactory;
            _notificationTemplateStrings = notificationTemplateStrings;
        }

        /// <summary>
        /// The recipients are taken as given, so duplicates or an empty sequence pass through
        /// unchanged. The body is marked as HTML, so templates are expected to carry HTML markup.
        /// </summary>
        public IEmailMessage CreateMessage
            (IAntivirusMessageScanContext<TMessage, Antivirus.AntivirusScannerService.AntivirusScannerResult> context,
                IEnumerable<string> addresses
            )
        {
            AdvancedGuard.CheckValuesNotNull(context, addresses);
            var message = new EmailMessage();
            // One provider is created per call and shared by the subject and the body, so both see
            // the same message-level values.
            IEntityValueProvider baseValueProvider = _entityValueProviderFactory.CreateValueProvider(context.Message);
            message.ToRecipients.AddRange(addresses);
            // The subject uses only the base provider, so body-only keys such as DELETED_COUNT or
            // CUMULATIVE_LIST are not among the values offered to it.
            message.Subject = _templateTransformator.Transform(_notificationTemplateStrings.SubjectTemplate,
                                                               baseValueProvider);
            message.Body = GenerateBody(context, baseValueProvider);
            message.BodyType = EmailMessageBodyType.Html;
            return message;
        }

        /// <summary>
        /// Returns a new mutable dictionary on each call, so an override can Add its own keys
        /// without affecting other messages. Each lambda captures context and reads it when
        /// invoked.
        /// </summary>
        protected virtual IDictionary<string, Func<string>> CreateMessageBodyTransformationValueProvider
            (IAntivirusMessageScanContext<TMessage, Antivirus.AntivirusScannerService.AntivirusScannerResult> context)
        {
            return new Dictionary<string, Func<string>>
                   {
                       {Subject, () => context.OriginalSubject},
                       {DeletedCount, () => context.GetDeletedObjects().Count().ToString()},
                       {CleanedCount, () => context.GetCleanedObjects().Count().ToString()},
                       {DeletedList, () => GenerateDeletedList(context)},
                       {CleanedList, () => GenerateCleanedList(context)},
                       {CumulativeList, () => GenerateCumulativeScannedList(context)},
                       {
                           QuarantineStatus,
                           () => (context.WasBackuped
                                      ? _notificationTemplateStrings.QuarantinePositiveString
                                      : _notificationTemplateStrings.QuarantineNegativeString)
                           },
                       {
                           FilterAction,
                           () => (FilterAction2String(context.FilterAction))
                           }
                   };
        }

        /// <summary>
        /// The body provider layers the scan-specific dictionary over the base message provider.
        /// The transformed text is post-processed by MessageBodyFormatter before it is returned.
        /// </summary>
        private string GenerateBody
            (IAntivirusMessageScanContext<TMessage, Antivirus.AntivirusScannerService.AntivirusScannerResult> context,
                IEntityValueProvider baseValueProvider
            )
        {
            string messageBody = _templateTransformator.Transform
                (_notificationTemplateStrings.BodyTemplate,
                 new CustomEntitiesProvider(baseValueProvider, CreateMessageBodyTransformationValueProvider(context))
                );
            return MessageBodyFormatter.EnsureMsOutlookWillNotRemoveAnyLineBreaks(messageBody);
        }

        /// <summary>
        /// Renders infected, then suspected, then corrupted, then protected objects into one list.
        /// Infected and suspected items get OBJECT_VIRUS_NAME; corrupted and protected items get
        /// only OBJECT_NAME. The numbering runs on across the groups: with two infected and one
        /// corrupted object, the bullets get INDEX 1, 2 and 3. Unlike the deleted and cleaned
        /// lists, no header is prepended, and no objects at all yields an empty string.
        /// </summary>
        private string GenerateCumulativeScannedList
            (IAntivirusMessageScanContext<TMessage, Antivirus.AntivirusScannerService.AntivirusScannerResult>
                 context)
        {
            IEnumerable<string> itemStrings =
                (GenerateListItems
                    (context.GetInfectedObjects(),
                     ConstructInfectedObjectEntitiesProvider,
                     _notificationTemplateStrings.InfectedItemTemplate)
                )
                    .Concat
                    (GenerateListItems
                         (context.GetSuspectedObjects(),
                          ConstructInfectedObjectEntitiesProvider,
                          _notificationTemplateStrings.SuspectedItemTemplate))
                    .Concat
                    (GenerateListItems
                         (context.GetCorruptedObjects(),
                          ConstructObjectScannedEntitiesProvider,
                          _notificationTemplateStrings.CorruptedItemTemplate))
                    .Concat
                    (GenerateListItems
                         (context.GetProtectedObjects(),
                          ConstructObjectScannedEntitiesProvider,
                          _notificationTemplateStrings.ProtectedItemTemplate));
            // The template selector ignores its argument, so every item uses ListBulletTemplate,
            // and items are joined with no separator.
            return GenerateList(itemStrings, _ => _notificationTemplateStrings.ListBulletTemplate, String.Empty,
                                _templateTransformator);
        }

        /// <summary>
        /// Yields an empty string when nothing was deleted, so a template can place DELETED_LIST
        /// unconditionally. Otherwise it returns the header followed by the bulleted items.
        /// GetDeletedObjects is called twice here.
        /// </summary>
        private string GenerateDeletedList
            (IAntivirusMessageScanContext<TMessage, Antivirus.AntivirusScannerService.AntivirusScannerResult>
                 context)
        {
            if (context.GetDeletedObjects().Any())
            {
                return _notificationTemplateStrings.DeletedObjectListString +
                       GenerateObjectList(context.GetDeletedObjects(),
                                          ConstructObjectScannedEntitiesProvider,
                                          _notificationTemplateStrings.DeletedItemTemplate);
            }
            return string.Empty;
        }

        /// <summary>
        /// Same shape as GenerateDeletedList but for cleaned objects, using CleanedObjectListString
        /// and CleanedItemTemplate.
        /// </summary>
        private string GenerateCleanedList
            (IAntivirusMessageScanContext<TMessage, Antivirus.AntivirusScannerService.AntivirusScannerResult>
                 context)
        {
            if (context.GetCleanedObjects().Any())
            {
                return _notificationTemplateStrings.CleanedObjectListString +
                       GenerateObjectList
                           (context.GetCleanedObjects(),
                            ConstructObjectScannedEntitiesProvider,
                            _notificationTemplateStrings.CleanedItemTemplate);
            }
            return string.Empty;
        }

        /// <summary>
        /// Per-object provider for threat items: OBJECT_VIRUS_NAME comes from item.ThreatName,
        /// layered over a fresh DefaultEntitiesProvider.
        /// </summary>
        private static IEntityValueProvider ConstructInfectedObjectEntitiesProvider
            (ScannedObjectDescription item)
        {
            return new CustomEntitiesProvider(new DefaultEntitiesProvider(),
                                              new Dictionary<string, Func<string>>
                                              {
                                                  {ObjectName, () => item.ObjectName},
                                                  {ObjectVirusName, () => item.ThreatName}
                                              }
                );
        }

        /// <summary>
        /// Per-object provider that offers only OBJECT_NAME, so a template used here gets no
        /// threat-name key from this dictionary.
        /// </summary>
        private static IEntityValueProvider ConstructObjectScannedEntitiesProvider
            (ScannedObjectDescription item)
        {
            return new CustomEntitiesProvider(new DefaultEntitiesProvider(),
                                              new Dictionary<string, Func<string>>
                                              {
                                                  {ObjectName, () => item.ObjectName}
                                              }
                );
        }

        /// <summary>
        /// Maps the three handled actions to their configured labels. Any other enum value,
        /// including an out-of-range cast, throws ArgumentException naming that value.
        /// </summary>
        private string FilterAction2String(InterceptorContext.FilterAction filterAction)
        {
            switch (filterAction)
            {
                case InterceptorContext.FilterAction.Pass:
                    return _notificationTemplateStrings.PassString;
                case InterceptorContext.FilterAction.Block:
                    return _notificationTemplateStrings.BlockString;
                case InterceptorContext.FilterAction.Delete:
                    return _notificationTemplateStrings.DeleteString;
            }
            throw new ArgumentException(String.Format("Unknown filter action {0}", filterAction));
        }

        /// <summary>
        /// Two-stage rendering: each object is transformed with its item template, then each result
        /// is wrapped in the bullet template with its position, and the wrapped items are joined
        /// with no separator.
        /// </summary>
        private string GenerateObjectList<T>(IEnumerable<T> objects,
                                             Func<T, IEntityValueProvider> constructProvider, string template)
        {
            return GenerateList(GenerateListItems(objects, constructProvider, template),
                                _ => _notificationTemplateStrings.ListBulletTemplate, String.Empty,
                                _templateTransformator);
        }

        /// <summary>
        /// Returns a deferred sequence: one provider is built and one transform runs per object
        /// only when the sequence is enumerated, which happens in GenerateList's ToArray.
        /// </summary>
        private IEnumerable<string> GenerateListItems<T>
            (IEnumerable<T> objects, Func<T, IEntityValueProvider> constructProvider, string template)
        {
            return objects.Select(constructProvider).Select(o => _templateTransformator.Transform(template, o));
        }

        /// <summary>
        /// Convenience overload whose converter is ToString. For the string items passed here, ITEM
        /// therefore gets the rendered text itself.
        /// </summary>
        private static string GenerateList<T>
            (IEnumerable<T> collection,
                Func<T, string> selectTemplate,
                string delimiter,
                ITemplateTransformator transformator)
        {
            return GenerateList(collection, selectTemplate, delimiter, transformator, item => item.ToString());
        }

        /// <summary>
        /// Pairs each item with its selected template and a 1-based index, then transforms that
        /// template with INDEX, INDEX0 and ITEM. For example, the second item gets INDEX "2" and
        /// INDEX0 "1". The converter runs only if the template requests ITEM.
        /// </summary>
        private static string GenerateList<T>
            (IEnumerable<T> collection,
                Func<T, string> selectTemplate,
                string delimiter,
                ITemplateTransformator transformator,
                Func<T, string> convertor)
        {
            // All five arguments, including the delimiter, must be non-null; an empty delimiter is
            // allowed and is what every caller here passes.
            AdvancedGuard.CheckValuesNotNull(collection, selectTemplate, delimiter, transformator, convertor);
            var items = collection
                .Select((item, index) => new
                                         {
                                             Item = item,
                                             Template = selectTemplate(item),
                                             Index = index + 1
                                         })
                .Select
                (record => transformator.Transform
                               (record.Template,
                                new CustomEntitiesProvider
                                    (new DefaultEntitiesProvider(),
                                     new Dictionary<string, Func<string>>
                                     {
                                         {Index, () => record.Index.ToString()},
                                         {ZeroIndex, () => (record.Index - 1).ToString()},
                                         {Item, () => convertor(record.Item)}
                                     }
                                         )
                                )
                );
            // ToArray forces the deferred pipeline. With an empty collection, String.Join returns
            // an empty string, so empty lists leave no trace in the body.
            return String.Join(delimiter, items.ToArray());
        }
    }
}
