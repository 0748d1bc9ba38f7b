// The game's GameAnalytics definitions: its currencies and its three custom dimensions (none defined yet).
public enum GACurrencyDef
{
    diamonds,
    energy,
    exp
}

public enum GADimensionDef1
{
}

public enum GADimensionDef2
{
}

public enum GADimensionDef3
{
}
