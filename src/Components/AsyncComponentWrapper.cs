/*
 * Loads one state value asynchronously and renders a spinner until it arrives, an ErrorRobot when
 * an error comes back, and ChildContent with the state once loaded. The fetch comes from one of
 * two delegate parameters. ExecuteFetch fills the private _state and _error fields, and
 * BuildRenderTree reads those fields to choose what to show. Refresh clears the state, fetches
 * again and then requests a re-render. ResultWithErrorHandling packages API responses into either
 * a state or an error message for the error-handling delegate.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Shared.API;

namespace SharedFrontend.Components;
#pragma warning disable BL0006

public class AsyncComponentWrapper<TState> : ComponentBase
{
    /// <summary>
    /// Plain fetch whose result becomes the state. Exceptions it throws are not caught here.
    /// </summary>
    [Parameter]
    public Func<Task<TState>>? GetAsync { get; set; }

    /// <summary>
    /// Preferred over GetAsync when both are set. Its result carries the state and the error
    /// together.
    /// </summary>
    [Parameter]
    public Func<Task<ResultWithErrorHandling>>? GetAsyncWithErrorHandling { get; set; }

    [Parameter, EditorRequired]
    public RenderFragment<TState> ChildContent { get; set; } = null!;

    /// <summary>
    /// When true, the ErrorRobot, spinner and content are all rendered at once and switched with
    /// visibility classes. When false, only the part that applies is rendered.
    /// </summary>
    [Parameter]
    public bool UseHiddenStyleConditionalLogic { get; set; }

    /// <summary>
    /// Null or default means still loading. Refresh resets it to that before fetching again.
    /// </summary>
    private TState? _state;
    private string? _error;

    [Inject]
    private ILogger<AsyncComponentWrapper<TState>> Logger { get; set; } = default!;

    /// <summary>
    /// ComponentBase renders once while this awaits an unfinished fetch, so the spinner shows first
    /// and the outcome appears after completion.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ExecuteFetch();
    }

    private async Task ExecuteFetch()
    {
        // Deconstruct lets one assignment replace both fields, so this call's result overwrites
        // any earlier error. The log line runs on every such fetch, whatever the error value.
        if (GetAsyncWithErrorHandling is not null)
        {
            (_state, _error) = await GetAsyncWithErrorHandling();
            Logger.LogInformation("Error: {error}", _error);
        }
        else if (GetAsync is not null)
        {
            _state = await GetAsync();
        }
        else
        {
            // Reached only when neither delegate is set, and it surfaces from initialization.
            throw new ArgumentException("You must supply a fetch function, either GetAsync or GetAsyncWithErrorHandling.");
        }
    }

    /// <summary>
    /// Public so a parent holding a reference to the component can reload the data.
    /// </summary>
    public async Task Refresh()
    {
        // _error is left as is here, and only the GetAsyncWithErrorHandling path replaces it. No
        // render is requested until the fetch has finished.
        _state = default;

        await ExecuteFetch();
        // InvokeAsync runs StateHasChanged on the renderer's context, since Refresh may be awaited
        // from code outside it.
        await InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (UseHiddenStyleConditionalLogic)
        {
            #region Normal template __builder
            // Visibility rules: the ErrorRobot shows whenever an error exists, the spinner while
            // neither state nor error is set, and the content when state is set without an error.
            __builder.OpenElement(0, "div");
            __builder.OpenComponent<ErrorRobot>(1);
            __builder.AddAttribute(2, "ErrorMessage", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_error));
            __builder.AddAttribute(3, "AdditionalClasses", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(GlobalHelpers.ShownWhen(_error != null)));
            __builder.CloseComponent();
            __builder.AddMarkupContent(4, "\n        ");
            __builder.OpenComponent<CenteredContent>(5);
            __builder.AddAttribute(6, "AdditionalClasses", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(GlobalHelpers.ShownWhen(_state is null && _error is null)));
            __builder.AddAttribute(7, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<AntDesign.Spin>(8);
                __builder2.AddAttribute(9, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("large"));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(10, "\n        ");
            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", GlobalHelpers.ShownWhen(_state is not null && _error is null));
            // ChildContent is invoked even while _state is still default, so in this mode the
            // fragment must cope with a null or default state.
            __builder.AddContent(13, ChildContent(_state));
            __builder.CloseElement();
            __builder.CloseElement();

            #endregion
        }
        else
        {
            #region Conditional template __builder

            // An error wins over state, and a null state without an error shows the spinner.
            if (_error is not null)
            {
                #region Render ErrorRobot when _error isn't null

                __builder.OpenComponent<ErrorRobot>(14);
                __builder.AddAttribute(15, "ErrorMessage", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_error));
                __builder.CloseComponent();

                #endregion
            }
            else if (_state is null)
            {
                #region Render Spinner when _state is null

                __builder.OpenComponent<CenteredContent>(16);
                __builder.AddAttribute(17, "ChildContent", (RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<AntDesign.Spin>(18);
                        __builder2.AddAttribute(19, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("large"));
                        __builder2.CloseComponent();
                    }
                ));
                __builder.CloseComponent();

                #endregion
            }
            else
            {
                #region Render children

                __builder.AddContent(20, ChildContent(_state));

                #endregion
            }

            #endregion
        }
    }


    /// <summary>
    /// This projection class helps you create data without needing to write try/catch blocks
    /// for calls to APIs in your components.
    /// It also enables the use of implicit casting, so you can return a state object and have
    /// it be stripped into the State property of this object.
    /// </summary>
    public class ResultWithErrorHandling
    {
        public TState? State { get; init; }
        public string? Error { get; init; }

        /// <summary>
        /// True just when State is set and Error is null.
        /// </summary>
        [MemberNotNullWhen(returnValue: true, nameof(State))]
        [MemberNotNullWhen(returnValue: false, nameof(Error))]
        public bool Success => State is not null && Error is null;

        /// <summary>
        /// A failed response keeps only ErrorMessage, and a successful one keeps only Response. If
        /// a failure carries a null ErrorMessage, both properties are null, Success is false and
        /// the wrapper renders its spinner.
        /// </summary>
        public static ResultWithErrorHandling FromApiResponse(ApiResponse<TState> apiResponse)
        {
            return !apiResponse.Success
                ? new() { Error = apiResponse.ErrorMessage }
                : new() { State = apiResponse.Response! };
        }

        /// <summary>
        /// Same split, but the projection turns the response into TState and runs only on success.
        /// </summary>
        public static ResultWithErrorHandling FromApiResponse<T>(ApiResponse<T> apiResponse, Func<T, TState> projection)
        {
            return !apiResponse.Success
                ? new() { Error = apiResponse.ErrorMessage }
                : new() { State = projection(apiResponse.Response!) };
        }

        // implicit cast from your state class to the ResultWithErrorHandling
        public static implicit operator ResultWithErrorHandling(TState state) => new() { State = state };

        // deconstruct into tuple of properties
        public void Deconstruct(out TState? state, out string? error)
        {
            state = State;
            error = Error;
        }
    }
}
