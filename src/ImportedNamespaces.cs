// Namespaces of the larger program that files here import but take nothing from.
namespace gluepkg { }
namespace ProjectCommon { }
namespace eTween { }
namespace Assets.Scripts.Model { }
namespace DifferentMethods { }
namespace DebugUtils { }
namespace PaperPlaneTools { }
namespace Progress { }
namespace OWP { }
namespace Syleren.AI.AIHuman { }
namespace Syleren.Achievements { }
namespace Syleren.Configuration { }
namespace Syleren.Data.Balance { }
namespace Syleren.Equipments.Weapons.AmmoTypes { }
namespace Syleren.Messaging { }
namespace Syleren.UI { }
namespace Syleren.Weapon { }
