using Blazored.LocalStorage;
using EventAggregator.Blazor;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Shared.Enums;
using SharedFrontend.Clients;
using SharedFrontend.Extensions;
using Stubs.SignIn;
using TextCopy;

// What the product's admin app does with the library: its services and the wiring they need.
var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<Example.App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// Points at the host's own base address, one client per scope.
builder.Services.AddScoped(_ => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.AddInternalAPI(AppType.Admin);
builder.Services.AddAPIClientsFromNamespace<FileClient>();
builder.Services.AddAntDesign();
builder.Services.AddBlazoredLocalStorage();
builder.Services.InjectClipboard();
// In WebAssembly the scoped lifetime spans the whole app, so publishers and subscribers share one
// aggregator.
builder.Services.AddScoped<IEventAggregator, EventAggregator.Blazor.EventAggregator>();
builder.Services.AddSignInStandIn();
// The "Admin" policy needs the role the sign-in registration above grants.
builder.Services.AddAuthorizationCore(options => options.AddPolicy("Admin", policy => policy.RequireRole(SignInStandIn.AdminRole)));

await builder.Build().RunAsync();
