/*
 * Callbacks for a feed ad request: an error code with message on failure, or the list of FeedAd
 * objects once they load.
 */
using System.Collections.Generic;

namespace ByteDance.Union
{
    public interface IFeedAdListener
    {
        void OnError(int code, string message);

        /// <summary>
        /// 信息流广告渲染成功
        /// </summary>
        /// <param name="ads"></param>
        void OnFeedAdLoad(IList<FeedAd> ads);
    }
}
