/*
 * Contract for building a document by drawing through a DocumentWriter, with progress reporting.
 */
namespace Documents
{
    public interface IDocumentGenerator
    {
        bool Create(DocumentWriter DocumentWriter, BasicsWinCtrl.ProgressEventHandler ProgressEventHandler);        
    }
}
