// Local stand-ins for the two outside services that the API calls and that can't be reached from
// here: Razorpay's Orders API and Meta's Graph API. Each listens on its own address; the addresses
// and credentials in appsettings.json beside this file match the API's Development settings.
var razorpay = WebApplication.Create(args);
RazorpayStub.Map(razorpay, razorpay.Configuration.GetSection("Razorpay"));

var graph = WebApplication.Create(args);
MetaGraphStub.Map(graph, graph.Configuration.GetSection("MetaGraph"));

await Task.WhenAll(
    razorpay.RunAsync(razorpay.Configuration["Razorpay:Url"]),
    graph.RunAsync(graph.Configuration["MetaGraph:Url"]));
