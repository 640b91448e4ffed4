/*
 * A nested dictionary from K1 to an inner dictionary from K2 to T. Callers create the inner
 * dictionaries themselves.
 */
using System.Collections.Generic;

public class TwoKeyDictionary<K1, K2, T> : Dictionary<K1, Dictionary<K2, T>>
{
}
