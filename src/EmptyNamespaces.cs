// Namespaces that the code names only in `using` lines; their types were not part of this project.
namespace App { }
namespace PM.Interfaces { }
namespace PM.Models.XmlModels { }
namespace PM.Platform { }
namespace PM.PurchaseManager.Providers { }
namespace ValvitixKRLS.Models { }
