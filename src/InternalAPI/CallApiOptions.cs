/*
 * New instances show error messages by default, but default(CallApiOptions) bypasses the
 * constructor and leaves ShowErrorMessage false.
 */
namespace SharedFrontend.InternalAPI;

public struct CallApiOptions
{
  public bool ShowErrorMessage{ get; init; }

  public CallApiOptions()
  {
    ShowErrorMessage = true;
  }
}
