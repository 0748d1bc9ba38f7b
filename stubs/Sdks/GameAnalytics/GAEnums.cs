// Stand-in for the GameAnalytics SDK's enums that the game names unqualified (so in the global namespace).
public enum GAProgressionStatus
{
    Start = 1,
    Complete = 2,
    Fail = 3
}

public enum GAResourceFlowType
{
    Source = 1,
    Sink = 2
}
