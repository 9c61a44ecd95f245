// Stand-in for the few Meta Graph API calls that the API's MetaGraphClient makes, for development
// and tests only. It keeps the posts it is given in memory, per page or Instagram account id, and
// lists them back, newest first. Any access token but the one it was started with is refused in
// the Graph's error shape.
public static class MetaGraphStub
{
    private sealed record Post(string Id, string Text, string? ImageUrl, string Permalink, DateTime CreatedAt)
    {
        public string Time => CreatedAt.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'");
    }

    public static void Map(WebApplication app, IConfiguration settings)
    {
        var posts = new Dictionary<string, List<Post>>();
        var containers = new Dictionary<string, (string ImageUrl, string Caption)>();
        var lastId = 0L;

        IResult Error(string message, int code) =>
            Results.Json(new { error = new { message, type = "OAuthException", code } },
                statusCode: StatusCodes.Status400BadRequest);

        List<Post> PostsOf(string node)
        {
            if (!posts.TryGetValue(node, out var list)) posts[node] = list = [];
            return list;
        }

        Post Add(HttpRequest request, string node, string id, string text, string? imageUrl)
        {
            var post = new Post(id, text, imageUrl, $"{request.Scheme}://{request.Host}/{id}", DateTime.UtcNow);
            PostsOf(node).Insert(0, post);
            return post;
        }

        app.Use(async (context, next) =>
        {
            if (context.Request.Query["access_token"] != settings["PageAccessToken"])
            {
                await Error("Invalid OAuth access token - Cannot parse access token", 190).ExecuteAsync(context);
                return;
            }
            await next();
        });

        IResult List(string node, Func<Post, object> shape)
        {
            // Returns every stored post in one array with no paging object, unlike the Graph API,
            // which pages long lists.
            lock (posts) return Results.Json(new { data = PostsOf(node).Select(shape).ToArray() });
        }

        app.MapGet("/{version}/{node}/posts", (string node) => List(node, post => new
        {
            id = post.Id, message = post.Text, full_picture = post.ImageUrl, permalink_url = post.Permalink,
            created_time = post.Time
        }));

        app.MapGet("/{version}/{node}/media", (string node) => List(node, post => new
        {
            id = post.Id, caption = post.Text, media_url = post.ImageUrl, permalink = post.Permalink, timestamp = post.Time
        }));

        app.MapPost("/{version}/{node}/{edge}", async (HttpRequest request, string node, string edge) =>
        {
            var form = await request.ReadFormAsync();
            lock (posts)
            {
                var id = (++lastId).ToString();
                switch (edge)
                {
                    case "feed":
                        return Results.Json(new { id = Add(request, node, $"{node}_{id}", form["message"]!, null).Id });
                    case "photos":
                        var post = Add(request, node, $"{node}_{id}", form["caption"]!, form["url"]);
                        return Results.Json(new { id, post_id = post.Id });
                    case "media":
                        // Containers stay here until they are published, whereas the Graph API
                        // expires unpublished ones after a day.
                        containers[id] = (form["image_url"]!, form["caption"]!);
                        return Results.Json(new { id });
                    case "media_publish":
                        if (!containers.Remove(form["creation_id"]!, out var container))
                            return Error("Invalid parameter", 100);
                        return Results.Json(new { id = Add(request, node, id, container.Caption, container.ImageUrl).Id });
                    default:
                        return Error($"Unknown path components: /{edge}", 2500);
                }
            }
        });
    }
}
