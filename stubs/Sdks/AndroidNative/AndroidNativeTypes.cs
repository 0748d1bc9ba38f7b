// Stand-in for Stan's Android Native data types that the game names: the popup result, the Google purchase, the
// games-activity result codes and the address-book parts of a contact. Only AndroidDialogResult's values are used.
public enum AndroidDialogResult
{
    YES,
    NO,
    CLOSED
}

public class GooglePurchaseTemplate
{
}

public enum GP_GamesActivityResultCodes
{
}

public class AndroidABEmail
{
}

public class AndroidABChat
{
}

public class AndroidABAddress
{
}

public class AndroidABOrganization
{
}
