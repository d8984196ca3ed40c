// Namespaces that using lines name but whose types are not in the game.
namespace Assets.Scripts.Framework.UI { }
namespace Assets.Scripts.Framework.Views { }
namespace Assets.Scripts.Framework.Message { }
namespace Assets.Scripts.Framework.Services.Sound { }
namespace Assets.Scripts.Framework.Services.Facebook.Requests.Error { }
