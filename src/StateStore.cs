/// <summary>
/// Holds a single process-wide Hashtable in one static field.
/// </summary>
internal class StateStore {
    /// <summary>
    /// Starts null, so assign a table before reading or writing entries.
    /// </summary>
    internal static System.Collections.Hashtable Entries;
}
