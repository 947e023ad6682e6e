// Imported by some of the game's files; they use nothing from it.
namespace OwlCodeForUnityFramework {
}
