/*
 * Declares six named mode constants, numbered zero through five in order.
 */
namespace Queues {
    public enum Mode {
        Basic,
        BasicOverwrittable,
        BlockingUnderrun,
        BlockingOverrun,
        BlockingAll,
        Growable
    };
}
