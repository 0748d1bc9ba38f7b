// A mutable key/value pair (a class, so a dictionary entry can be changed in place: dict[tag].Key++).
public class PMPair<K, V>
{
    public K Key { get; set; }
    public V Value { get; set; }

    public PMPair(K key, V value)
    {
        Key = key;
        Value = value;
    }
}
