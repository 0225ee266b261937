/*
 * Lists four update statuses, numbered 0 to 3 in declared order.
 */
namespace cKontoExample
{
    public enum UpdateStatus
    {
        Manual,
        FirstRun,
        CKontoNotFound,
        AutomaticUpdate
    }
}
