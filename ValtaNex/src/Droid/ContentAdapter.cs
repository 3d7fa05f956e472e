/*
 * Turns a list of content blocks into RecyclerView rows. For each position, RecyclerView gets a
 * numeric type from GetItemViewType and passes it to OnCreateViewHolder, which inflates the
 * matching layout and wraps it in a holder. OnBindViewHolder then reads the block at that position
 * again and fills the holder's views. Every call shares the block list and the context, and the
 * context also takes the navigation requests from clicks on ingredient and link rows. Section,
 * image and ingredient rows await image loads and ingredient lookups, so they finish filling after
 * the bind call has returned.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ValtaNex.Models;
using static Android.Views.View;
using static Android.Support.V7.Widget.RecyclerView;

namespace ValtaNex.Droid
{

    /// <summary>
    /// Binds a list of IContentBlock items to row views. The view type is the numeric block type,
    /// and OnCreateViewHolder and OnBindViewHolder must map each number to the same holder class.
    /// </summary>
    public class ContentAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// This is the caller's own list, not a copy, so ItemCount and every bind read it as it is
        /// at that moment. Positions passed in by RecyclerView index straight into it.
        /// </summary>
        private List<IContentBlock> mContent;
        /// <summary>
        /// Used to inflate rows, resolve dimensions and drawables, and load images. Click handlers
        /// cast it to MainCallback and to Android.App.Activity.
        /// </summary>
        private Context mContext;

        public ContentAdapter(List<IContentBlock> content, Context context)
        {
            mContent = content;
            mContext = context;
            // The context must implement MainCallback, because the ingredient and link rows push
            // fragments through it.
            if (!(mContext is MainCallback))
            {
                // Because the check runs here, a wrong context fails when the adapter is built
                // rather than later, when a row is first clicked.
                throw new Exception("Context must be instance of MainCallback interface");
            }
        }

        public override int ItemCount
        {
            get
            {
                // Read on every call, so it reflects entries added to or removed from the shared
                // list since the last call.
                return mContent.Count;
            }
        }

        public override int GetItemViewType(int position)
        {
            // The enum value is used directly as the view type. For example, a block reporting
            // ContentBlockType.Image yields (int)ContentBlockType.Image. OnCreateViewHolder turns
            // that into a ContentImageViewHolder, and OnBindViewHolder fills it from an
            // ImageContent.
            return (int)mContent[position].GetContentBlockType();
        }

        /// <summary>
        /// async void: each await hands control back to RecyclerView. An ingredient row whose
        /// holder was rebound to another position by the time an await completes stops there, so
        /// it leaves the holder to that position's bind.
        /// </summary>
        public async override void OnBindViewHolder(ViewHolder holder, int position)
        {
            // The type comes from the block again, not from the holder. The two agree as long as
            // the entry at this position has not changed type since the holder was created.
            int itemType = GetItemViewType(position);

            // Text, Bullet, Italic, Bold and Headline all share ContentGenericTextViewHolder and
            // differ only in layout. These rows assume the block is a Content whose view model
            // matches the type. Otherwise the cast yields null and the call throws.
            if (itemType == (int)ContentBlockType.Text)
            {
                ContentGenericTextViewHolder vh = holder as ContentGenericTextViewHolder;
                TextContent c = (mContent[position] as ValtaNex.Models.Content).getViewModel() as TextContent;
                vh.mText.Text = c.GetText();
            }
            else if (itemType == (int)ContentBlockType.Section)
            {
                ContentSectionViewHolder vh = holder as ContentSectionViewHolder;
                SectionContent c = (mContent[position] as ValtaNex.Models.Content).getViewModel() as SectionContent;
                // Icon, headline and text are each optional. A value that is null, empty or only
                // whitespace counts as missing.
                string iconURL = c.GetIcon();
                string headline = c.GetHeadline();
                string text = c.GetText();
                // Visibility is set in both branches, because a recycled holder may still be
                // hidden from an earlier bind.
                if (!string.IsNullOrWhiteSpace(headline))
                {
                    vh.mHeadline.Text = headline;
                    vh.mHeadline.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.mHeadline.Visibility = ViewStates.Gone;
                }

                // The icon is hidden when there is no URL and shown again when a recycled holder
                // gets one.
                if (!string.IsNullOrWhiteSpace(iconURL))
                {
                    vh.mIcon.Visibility = ViewStates.Visible;
                    // The header layout and the body text below are set only after this load
                    // finishes. Until then, a recycled holder still shows the header and text from
                    // its previous bind.
                    await Utils.LoadRemoteImageUrl(vh.mIcon, mContext, iconURL);
                }
                else
                {
                    vh.mIcon.Visibility = ViewStates.Gone;
                }


                // The header row is hidden only when both the icon and the headline are empty.
                if (string.IsNullOrWhiteSpace(iconURL) && string.IsNullOrWhiteSpace(headline))
                {
                    vh.mHeadlineLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    vh.mHeadlineLayout.Visibility = ViewStates.Visible;
                }

                // Same pattern as the headline: the text is shown when present and hidden when
                // missing.
                if (!string.IsNullOrWhiteSpace(text))
                {
                    vh.mText.Text = text;
                    vh.mText.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.mText.Visibility = ViewStates.Gone;
                }
            } 
            else if (itemType == (int)ContentBlockType.Bullet)
            {
                ContentGenericTextViewHolder vh = holder as ContentGenericTextViewHolder;
                BulletTextContent c = (mContent[position] as ValtaNex.Models.Content).getViewModel() as BulletTextContent;
                vh.mText.Text = c.GetText();
            }
            else if (itemType == (int)ContentBlockType.Italic)
            {
                ContentGenericTextViewHolder vh = holder as ContentGenericTextViewHolder;
                ItalicTextContent c = (mContent[position] as ValtaNex.Models.Content).getViewModel() as ItalicTextContent;
                vh.mText.Text = c.GetText();
            }
            else if (itemType == (int)ContentBlockType.Bold)
            {
                ContentGenericTextViewHolder vh = holder as ContentGenericTextViewHolder;
                BoldTextContent c = (mContent[position] as ValtaNex.Models.Content).getViewModel() as BoldTextContent;
                vh.mText.Text = c.GetText();
            } 
            else if (itemType == (int)ContentBlockType.Headline)
            {
                ContentGenericTextViewHolder vh = holder as ContentGenericTextViewHolder;
                HeadlineContent c = (mContent[position] as ValtaNex.Models.Content).getViewModel() as HeadlineContent;
                vh.mText.Text = c.GetText();
            } 
            else if (itemType == (int)ContentBlockType.Image)
            {
                ContentImageViewHolder vh = holder as ContentImageViewHolder;
                ImageContent c = (mContent[position] as ValtaNex.Models.Content).getViewModel() as ImageContent;

                // Only an image at the very top of the list gets bottom padding. Every other
                // position resets it to zero, because holders are reused.
                if (position == 0)
                {
                    // GetDimension returns a float pixel size and the cast drops the fraction. For
                    // example, 12.75 px becomes 12 px of bottom padding.
                    int padding = (int)mContext.Resources.GetDimension(Resource.Dimension.ingredient_image_padding);
                    vh.mImage.SetPadding(0, 0, 0, padding);
                }
                else
                {
                    vh.mImage.SetPadding(0, 0, 0, 0);
                }
                // Padding is set before this await, so it applies while the image is still
                // loading.
                await Utils.LoadRemoteImageUrl(vh.mImage, mContext, c.GetImageURL());
            } else if (itemType == (int)ContentBlockType.RecipeMethod)
            {
                ContentRecipeViewHolder vh = holder as ContentRecipeViewHolder;
                RecipeMethodContent c = (mContent[position] as ValtaNex.Models.Content).getViewModel() as RecipeMethodContent;
                // The headline and the action list both come from one RecipeMethodContent.
                // RecipeIngredients rows reuse the same holder and layout.
                vh.mHeadline.Text = c.GetHeadline();
                
                List<string> actions = c.GetActions();
                // Rows added in an earlier bind are cleared first, because holders are recycled.
                vh.mTexts.RemoveAllViews();

                foreach (string text in actions)
                {
                    // Inflated with a null parent, so layout parameters from the row's root
                    // element are ignored.
                    View v = LayoutInflater.From(mContext).Inflate(Resource.Layout.view_recipe_text, null);
                    ((TextView)v.FindViewById(Resource.Id.text)).Text = text;
                    // Actions are appended in list order, so an empty list leaves only the
                    // headline in the row.
                    vh.mTexts.AddView(v);
                }
            } else if (itemType == (int)ContentBlockType.RecipeIngredients)
            {
                ContentRecipeViewHolder vh = holder as ContentRecipeViewHolder;
                RecipeIngredientsContent c = (mContent[position] as ValtaNex.Models.Content).getViewModel() as RecipeIngredientsContent;
                vh.mHeadline.Text = c.GetHeadline();

                // Each tuple becomes one row. Item1 goes to the left TextView and Item2 to the
                // right, so ("flour", "2 dl") shows flour on the left and 2 dl on the right.
                List<Tuple<string,string>> ingredients = c.GetIngredients();
                vh.mTexts.RemoveAllViews();

                foreach (Tuple<string,string> ingredient in ingredients)
                {
                    View v = LayoutInflater.From(mContext).Inflate(Resource.Layout.view_ingredients, null);
                    TextView left = v.FindViewById(Resource.Id.left) as TextView;
                    TextView right = v.FindViewById(Resource.Id.right) as TextView;
                    left.Text = ingredient.Item1;
                    right.Text = ingredient.Item2;
                    vh.mTexts.AddView(v);
                }
            }else if (itemType == (int)ContentBlockType.Ingredient)
            {
                ContentIngredientViewHolder vh = holder as ContentIngredientViewHolder;
                // Ingredient, season and warning blocks carry their data on the block itself. They
                // are cast directly instead of going through a Content view model.
                IngredientContentBlock c = (mContent[position] as IngredientContentBlock);
                // The title is written before the first await, so it is set even if this bind
                // stops after the image load.
                vh.mTitle.Text = c.Ingredient.Title;
                await Utils.LoadRemoteImageUrl(vh.mImage, mContext, c.Ingredient.TeaserImage);
                if (holder.AdapterPosition != position)
                {
                    return;
                }

                // The top item hides its season divider, but with Invisible rather than Gone, so
                // its space is kept.
                if (position == 0)
                {
                    vh.mSeasonLine.Visibility = ViewStates.Invisible;
                }
                else
                {
                    vh.mSeasonLine.Visibility = ViewStates.Visible;
                }

                // Only blocks flagged ShowHeader get the season header. Otherwise it is hidden, so
                // a recycled holder does not keep an old one.
                if (c.ShowHeader)
                {
                    vh.mSeasonHeader.Visibility = ViewStates.Visible;
                    // The two lookups run one after the other. The header is made visible before
                    // them, so it shows its old title and image until both have finished.
                    string seasonsNames = await c.Ingredient.SeasonsNames();
                    string imageString = await c.Ingredient.WhichSeason();
                    if (holder.AdapterPosition != position)
                    {
                        return;
                    }
                    vh.mSeasonTitle.Text = seasonsNames;
                    // The drawable is looked up by the name WhichSeason returned, within this
                    // app's package.
                    int res = mContext.Resources.GetIdentifier(imageString, "drawable", mContext.PackageName);
                    // GetIdentifier returns 0 when no drawable has the given name, and in that
                    // case the previous image stays.
                    if (res != 0)
                    {
                        vh.mSeasonImage.SetImageDrawable(Android.Support.V4.Content.ContextCompat.GetDrawable(mContext, res));
                    }
                } else
                {
                    vh.mSeasonHeader.Visibility = ViewStates.Gone;
                }

                // The in-season badge is resolved only after the header lookups. Its visibility
                // therefore changes after the header has been filled.
                bool inSeason = await c.Ingredient.InSeason();
                if (holder.AdapterPosition != position)
                {
                    return;
                }
                if (inSeason)
                {
                    vh.mInSeason.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.mInSeason.Visibility = ViewStates.Gone;
                }

                // The handlers are reassigned on every bind, so each click uses the ingredient
                // bound most recently. They are not stacked.
                vh.ImageClick = delegate
                {
                    (mContext as MainCallback).AddFragmentToStack(IngredientFragment.newInstance(c.Ingredient));
                };

                // Both button views are refreshed before the bookmark and sank handlers are
                // replaced. If the holder moves during these awaits, setting those handlers is
                // left to the newer bind.
                await Utils.UpdateBookmarkButtonView(vh.mBookmark, c.Ingredient);
                await Utils.UpdateSankButtonView(vh.mSank, c.Ingredient);
                if (holder.AdapterPosition != position)
                {
                    return;
                }

                // Each handler captures vh and c from this bind. The dialog's completion callback
                // redraws the same button view from the same ingredient.
                vh.BookmarkClick = delegate
                {
                    // Casts to Android.App.Activity and uses the framework FragmentManager, not
                    // the support one. After the dialog closes, the button is refreshed.
                    Utils.OpenBookmarkDialog(((Android.App.Activity)mContext).FragmentManager, c.Ingredient, async delegate
                    {
                        await Utils.UpdateBookmarkButtonView(vh.mBookmark, c.Ingredient);
                    });
                };

                vh.SankClick = delegate
                {
                    Utils.OpenSankDialog(((Android.App.Activity)mContext).FragmentManager, c.Ingredient, async delegate
                    {
                        await Utils.UpdateSankButtonView(vh.mSank, c.Ingredient);
                    });
                };


            } else if (itemType == (int)ContentBlockType.Season)
            {
                ContentSeasonViewHolder vh = holder as ContentSeasonViewHolder;
                SeasonContentBlock c = (mContent[position] as SeasonContentBlock);
                // Unlike the ingredient row, the season's drawable name and title are read without
                // awaiting, so this branch completes inside the bind call.
                string imageString = c.Season.WhichSeason();

                // Uses the current culture's upper-casing.
                vh.mSeasonTitle.Text = c.Season.Name.ToUpper();

                // Only the top row hides the season divider, and every other position shows it
                // again. Either way it keeps its space, as in the ingredient branch.
                if (position == 0)
                {
                    vh.mSeasonLine.Visibility = ViewStates.Invisible;
                }
                else
                {
                    vh.mSeasonLine.Visibility = ViewStates.Visible;
                }

                // Resolves the drawable name the same way as the ingredient header. When the name
                // matches nothing, the holder keeps its current image.
                int res = mContext.Resources.GetIdentifier(imageString, "drawable", mContext.PackageName);
                if (res != 0)
                {
                    vh.mSeasonImage.SetImageDrawable(Android.Support.V4.Content.ContextCompat.GetDrawable(mContext, res));
                }
                
            }
            else if (itemType == (int)ContentBlockType.LinkButton)
            {
                ContentLinkButtonViewHolder vh = holder as ContentLinkButtonViewHolder;
                LinkButtonContent c = (mContent[position] as ValtaNex.Models.Content).getViewModel() as LinkButtonContent;
                // Title and URL come from the same LinkButtonContent.
                vh.mButton.Text = c.GetTitle();
                // GetUrl is called only when the button is clicked, on the block captured by this
                // bind.
                vh.ButtonClick = delegate
                {
                    (mContext as MainCallback).AddFragmentToStack(new WebViewFragment(c.GetUrl()));
                };
            } else if (itemType == (int)ContentBlockType.Warning)
            {
                ContentWarningViewHolder vh = holder as ContentWarningViewHolder;
                WarningContentBlock c = (mContent[position] as WarningContentBlock);
                // The warning string is taken straight from the block and shown as it is. No
                // visibility change is made for an empty one.
                vh.mWarning.Text = c.Warning;
            }
            else
            {
                (holder as ContentGenericTextViewHolder).mText.Text = "";
            }

        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == (int)ContentBlockType.Text)
            {
                // Inflated against the parent but not attached, so the root element's layout
                // parameters apply and RecyclerView attaches the view itself.
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_text, parent, false);
                return new ContentGenericTextViewHolder(v);
            }
            else if (viewType == (int)ContentBlockType.Section)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_section, parent, false);
                return new ContentSectionViewHolder(v);
            } 
            else if (viewType == (int)ContentBlockType.Bullet)
            {
                // Bullet, Italic, Bold and Headline each inflate their own layout but share
                // ContentGenericTextViewHolder. Each of these layouts therefore needs a TextView
                // with the id text.
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_bullettext, parent, false);
                return new ContentGenericTextViewHolder(v);
            }
            else if (viewType == (int)ContentBlockType.Italic)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_italictext, parent, false);
                return new ContentGenericTextViewHolder(v);
            }
            else if (viewType == (int)ContentBlockType.Bold)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_boldtext, parent, false);
                return new ContentGenericTextViewHolder(v);
            }
            else if (viewType == (int)ContentBlockType.Headline)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_headline, parent, false);
                return new ContentGenericTextViewHolder(v);
            }
            else if (viewType == (int)ContentBlockType.Image)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_image, parent, false);
                return new ContentImageViewHolder(v);
            } else if (viewType == (int)ContentBlockType.RecipeMethod || viewType == (int)ContentBlockType.RecipeIngredients)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_recipe, parent, false);
                return new ContentRecipeViewHolder(v);
            } else if (viewType == (int)ContentBlockType.Ingredient)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_ingredient, parent, false);
                // The ingredient layout must hold every view that OnBindViewHolder uses for this
                // type: the title, image, season line, header, in-season badge and both buttons.
                return new ContentIngredientViewHolder(v);
            } else if (viewType == (int)ContentBlockType.Season)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_season, parent, false);
                return new ContentSeasonViewHolder(v);
            } else if (viewType == (int)ContentBlockType.LinkButton)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_linkbutton, parent, false);
                return new ContentLinkButtonViewHolder(v);
            } else if (viewType == (int)ContentBlockType.Warning)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_warning, parent, false);
                return new ContentWarningViewHolder(v);
            }
            else
            {
                // Fallback for unknown types, which must match the generic holder expected by
                // OnBindViewHolder's else branch.
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_view_text, parent, false);
                return new ContentGenericTextViewHolder(v);
            }

        }
    }

    /// <summary>
    /// Section row: an optional icon-and-headline header above optional body text.
    /// </summary>
    public class ContentSectionViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Wraps the icon and headline. The bind hides it only when both are missing, and the body
        /// text stays independent of it.
        /// </summary>
        public LinearLayout mHeadlineLayout { get; private set; }
        public ImageView mIcon { get; private set; }
        public TextView mHeadline { get; private set; }
        public TextView mText { get; private set; }

        /// <summary>
        /// Each view is found once, when the holder is created. A missing id, or a view of another
        /// type, leaves the property null.
        /// </summary>
        public ContentSectionViewHolder(View itemView) : base(itemView)
        {
            // Uses the as cast, so a headerLayout that is not a LinearLayout gives null instead of
            // throwing here.
            mHeadlineLayout = itemView.FindViewById(Resource.Id.headerLayout) as LinearLayout;
            mIcon = itemView.FindViewById(Resource.Id.icon) as ImageView;
            mHeadline = itemView.FindViewById(Resource.Id.headline) as TextView;
            mText = itemView.FindViewById(Resource.Id.text) as TextView;
        }
    }

    /// <summary>
    /// Serves five block types and every unknown type, so it needs nothing beyond the single text
    /// view.
    /// </summary>
    public class ContentGenericTextViewHolder : RecyclerView.ViewHolder
    {
        public TextView mText { get; private set; }

        public ContentGenericTextViewHolder(View itemView) : base(itemView)
        {
            // Looked up once per holder, so later binds only set the text and never search the
            // view tree again.
            mText = itemView.FindViewById(Resource.Id.text) as TextView;
        }
    }


}
