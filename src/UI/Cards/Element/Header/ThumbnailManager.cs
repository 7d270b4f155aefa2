/*
 * Decides which registered thumbnails keep a texture loaded. Card lists register their clipping
 * panels and scroll views. Geometry updates, drag ends and scroll stops, plus every thumbnail
 * register and deregister, call UIChanged. UIChanged schedules one sort-and-load pass at frame
 * end, or cancels a pending one while a list is presenting a card. The pass sorts by camera
 * distance, shows every visible thumbnail and the 16 nearest off-screen ones, hides the rest, and
 * unloads unused assets if anything was hidden. Coroutines run on Loom.Current, and quitting stops
 * everything.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UI.Cards.Lists;
using UnityEngine;

namespace UI.Cards.Element.Header
{
    public static class ThumbnailManager
    {
        /// <summary>
        /// Cap on off-screen thumbnails allowed to hold textures, counted nearest first after
        /// sorting.
        /// </summary>
        private const int MAX_OFF_SREEN_THUMBNAILS_TO_LOAD = 16;

        /// <summary>
        /// Registry of thumbnails; each pass sorts it in place by distance.
        /// </summary>
        private static readonly List<Thumbnail> thumbnails = new List<Thumbnail>();
        /// <summary>
        /// Non-null while a pass is pending; UIChanged uses it to avoid scheduling a second pass.
        /// </summary>
        private static IEnumerator sortThumbnailsAtEndOfFrameProcess = null;

        private static readonly List<UIPanel> uiPanels = new List<UIPanel>();
        private static readonly List<UIScrollView> uiScrollViews = new List<UIScrollView>();
        private static readonly List<UI.Cards.Lists.CardList> cardLists = new List<UI.Cards.Lists.CardList>();
        
        /// <summary>
        /// Once set, no new pass is started and Loom.Current is no longer used to stop coroutines.
        /// </summary>
        private static bool applicationHasStartedQuitting = false;

        /// <summary>
        /// Thumbnails hidden in the current pass; a non-zero count triggers one asset unload.
        /// </summary>
        private static int unloadedTextureCount = 0;


        public static void RegisterThumbnail(Thumbnail thumbnail)
        {
            // Duplicate registration is ignored and triggers no pass.
            if (!thumbnails.Contains(thumbnail))
            {
                thumbnails.Add(thumbnail);
                UIChanged();
            }
        }


        public static void DeregisterThumbnail(Thumbnail thumbnail)
        {
            if (thumbnails.Contains(thumbnail))
            {
                thumbnails.Remove(thumbnail);
                UIChanged();
            }
        }


        public static void RegisterForEvents(CardList cardList)
        {
            ApplicationManager.DoOnApplicationQuit += DoOnApplicationQuit;

            // Each list, panel and scroll view is tracked once, so Stop can unsubscribe exactly
            // what was subscribed.
            if (!cardLists.Contains(cardList))
            {
                cardLists.Add(cardList);
            }
            
            if (cardList.PanelForClipping != null && !uiPanels.Contains(cardList.PanelForClipping))
            {
                uiPanels.Add(cardList.PanelForClipping);
                cardList.PanelForClipping.onGeometryUpdated += UIChanged;
            }

            if (cardList.CardScrollView != null && !uiScrollViews.Contains(cardList.CardScrollView))
            {
                uiScrollViews.Add(cardList.CardScrollView);
                cardList.CardScrollView.onDragFinished += UIChanged;
                cardList.CardScrollView.onStoppedMoving += UIChanged;
            }
        }


        /// <summary>
        /// Events are removed before the lists are cleared, because ClearUIEvents walks those
        /// lists.
        /// </summary>
        public static void Stop()
        {
            CancelSortThumbnailsAtEndOfFrameProcess();
            
            ClearUIEvents();

            uiPanels.Clear();
            uiScrollViews.Clear();
            cardLists.Clear();
        }


        private static void DoOnApplicationQuit()
        {
            applicationHasStartedQuitting = true;
            Stop();
        }


        private static void ClearUIEvents()
        {
            foreach (UIPanel uiPanel in uiPanels)
            {
                uiPanel.onGeometryUpdated -= UIChanged;
            }

            foreach (UIScrollView uiScrollView in uiScrollViews)
            {
                uiScrollView.onDragFinished -= UIChanged;
                uiScrollView.onStoppedMoving -= UIChanged;
            }
        }


        private static void UIChanged()
        {
            // True if any registered, non-null list has a card presenting.
            bool hasCardPresenting = cardLists.FirstOrDefault((cl) => cl != null && cl.CardIDPresenting.HasValue) != null;
            bool sortInProgress = sortThumbnailsAtEndOfFrameProcess != null;

            // No presenting card and no pending pass: start one. Presenting card with a pending
            // pass: cancel it. Otherwise nothing changes.
            if (!hasCardPresenting)
            {
                if (!sortInProgress)
                {
                    StartSortThumbnailsAtEndOfFrameProcess();
                }
            }
            else if(sortInProgress)
            {
                CancelSortThumbnailsAtEndOfFrameProcess();
            }
        }


        private static void CancelSortThumbnailsAtEndOfFrameProcess()
        {
            // While quitting, the handle is dropped without calling Loom.Current.
            if (applicationHasStartedQuitting)
            {
                sortThumbnailsAtEndOfFrameProcess = null;
                return;
            }

            if (sortThumbnailsAtEndOfFrameProcess != null)
            {
                Loom.Current.StopCoroutine(sortThumbnailsAtEndOfFrameProcess);
                sortThumbnailsAtEndOfFrameProcess = null;
            }
        }


        private static void StartSortThumbnailsAtEndOfFrameProcess()
        {
            CancelSortThumbnailsAtEndOfFrameProcess();
            // Checked after the cancel, so a quit still clears any pending handle.
            if (applicationHasStartedQuitting)
            {
                return;
            }

            sortThumbnailsAtEndOfFrameProcess = SortThumbnailsAtEndOfFrame();
            if (sortThumbnailsAtEndOfFrameProcess != null)
            {
                Loom.Current.StartCoroutine(sortThumbnailsAtEndOfFrameProcess);
            }
        }


        private static IEnumerator SortThumbnailsAtEndOfFrame()
        {
            // Waiting until frame end lets several UIChanged calls in one frame share a single
            // pass.
            yield return new WaitForEndOfFrame();

            if (thumbnails.Count > 0)
            {
                // Ascending unitsFromCamera, so the nearest thumbnails come first.
                thumbnails.Sort(SortByDistance);
            }

            LoadThumbnails();

            sortThumbnailsAtEndOfFrameProcess = null;
        }


        private static void LoadThumbnails()
        {
            // Works on a copy. Setting shouldShow can disable a thumbnail, and that deregisters it
            // from the list being processed.
            List<Thumbnail> thumbs = new List<Thumbnail>(thumbnails);

            Func<Thumbnail, bool> queryForViableThumbnail = tn => tn != null && tn.isVisible;
            // Repeatedly taking the first match and removing it walks matches in sorted order.
            Thumbnail thumbnail = thumbs.FirstOrDefault(queryForViableThumbnail);

            while (thumbnail != null)
            {
                thumbs.Remove(thumbnail);

                if (thumbnail.gameObject != null && !thumbnail.shouldShow)
                {
                    // Every visible thumbnail is shown, with no cap.
                    thumbnail.shouldShow = true;
                }

                thumbnail = thumbs.FirstOrDefault(queryForViableThumbnail);
            }

            queryForViableThumbnail = tn => tn != null && !tn.isVisible;

            int offScreenThumbnailsWaiting = 0;
            thumbnail = thumbs.FirstOrDefault(queryForViableThumbnail);
            while (thumbnail != null)
            {
                thumbs.Remove(thumbnail);

                // Post-increment lets counts 0–15 show, so the 16 nearest off-screen thumbnails
                // load. With 20 off-screen, the farthest 4 are hidden if they were showing.
                if (offScreenThumbnailsWaiting++ < MAX_OFF_SREEN_THUMBNAILS_TO_LOAD)
                {
                    if (!thumbnail.shouldShow)
                    {
                        thumbnail.shouldShow = true;
                    }
                }
                else if (thumbnail.shouldShow)
                {
                    thumbnail.shouldShow = false;
                    unloadedTextureCount++;
                }

                thumbnail = thumbs.FirstOrDefault(queryForViableThumbnail);
            }

            // Optimization: do this only when needed
            if (unloadedTextureCount > 0)
            {
                unloadedTextureCount = 0;
                // Frees textures no longer referenced after thumbnails cleared theirs.
                Resources.UnloadUnusedAssets();
            }
        }


        private static int SortByDistance(Thumbnail a, Thumbnail b)
        {
            return a.unitsFromCamera.CompareTo(b.unitsFromCamera);
        }
    }
}
