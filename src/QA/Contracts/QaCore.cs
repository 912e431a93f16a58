/*
 * A feature provider describes itself and answers context queries, and an input source looks up
 * input rules and catalog entries.
 */
namespace CallaDex.QA.Contracts
{
    public interface IQaFeatureProvider
    {
        QaFeatureDescriptor Describe();
        QaQuerySnapshot Query(QaExecutionContext context);
    }

    public interface IQaInputSource
    {
        bool TryGetRule(string ruleKey, out QaInputRule rule);
        bool ContainsCatalogEntry(string catalogKey, string entryId);
    }
}
