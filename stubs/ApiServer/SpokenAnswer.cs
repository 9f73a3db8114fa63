// Stand-in for the language model that maps a spoken answer to a question's options: nothing here serves
// one, and this server doesn't hold the questions. It picks the options whose numbers the answer says
// ("2", "two", "second"), naming them "{messageV2Id}-o{number}" as the example app numbers its options.
using System.Text.RegularExpressions;
using Shared.API.Speech;

namespace ApiServer;

public static partial class SpokenAnswer
{
    private static readonly string[][] Numbers =
    [
        ["1", "one", "first"], ["2", "two", "second"], ["3", "three", "third"], ["4", "four", "fourth"], ["5", "five", "fifth"]
    ];

    [GeneratedRegex(@"\w+")]
    private static partial Regex Words();

    public static GenerateAnswerFromPromptResponse ToChoices(GenerateAnswerFromPromptRequest request)
    {
        var words = Words().Matches(request.UserResponse.ToLowerInvariant()).Select(m => m.Value).ToHashSet();
        var response = new GenerateAnswerFromPromptResponse();
        for (var i = 0; i < Numbers.Length; i++)
        {
            var said = Numbers[i].FirstOrDefault(words.Contains);
            if (said != null)
                response.Choices[$"{request.MessageV2Id}-o{i + 1}"] = said;
        }
        return response;
    }
}
