/*
 * Declares a synchronous connection-status check, plus asynchronous reads of recent feed items and
 * publishing of a post, which returns its resulting feed item.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DRAROLIO.ORG.Api.DTOs;

namespace DRAROLIO.ORG.Api.Services;

public interface IMetaGraphService
{
    MetaConnectionStatus GetConnectionStatus();
    Task<IReadOnlyList<MetaFeedItem>> GetRecentPostsAsync(CancellationToken cancellationToken);
    Task<MetaFeedItem> PublishAsync(PublishSocialPostRequest request, CancellationToken cancellationToken);
}
