/*
 * Runs the story and mission side of the panel each frame. A sentence state machine moves the
 * current story line through a bubble shift, a character-by-character reveal and a wait, shown
 * either as stacked speech bubbles or in a full-screen paragraph box. The per-frame checks read
 * and write shared static state in GameSlot and GameStatus. Longer animations run as coroutines
 * started by name, and each start first stops any running copy so only one of each runs. Button
 * handlers at the end recolour the combine-mode and shop-mode buttons and set the matching game
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{

    
    /// <summary>
    /// Measures how long the system order queue has stayed non-empty without a break. Once that
    /// passes 10 seconds, every further frame the queue stays non-empty adds another warning
    /// bullet; an empty queue resets the timer to zero.
    /// </summary>
    void CheckSystemOrderListOnTime(){
         if(GameSlot.systemOrderFunctionList.Count>0){
            GameSlot.isSystemOrderFunctionOnTime+=Time.deltaTime;
            if(GameSlot.isSystemOrderFunctionOnTime>10){
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
            "系统事件队列阻塞", 32,new Color(0.4f,0.1f,0.4f), 
            new Vector3(0, 0, 0), "systemOrderListError", 
            1f,true));
            }
         }
         else{
            GameSlot.isSystemOrderFunctionOnTime=0;
         }
    }

    /// <summary>
    /// Keeps a rolling list of left-click timestamps, capped at ShouSuTimeListMaxCount, from which
    /// GameSlot.ClickPerSecond is read.
    /// </summary>
    void CheckClickSpeed(){
        if(Input.GetMouseButtonDown(0)){
            GameSlot.shousu_time.Add(Time.time);
            // The on-screen rate text is refreshed only inside this branch, that is, only on
            // clicks that push the list over its cap and drop the oldest stamp.
            if(GameSlot.shousu_time.Count>GameSlot.ShouSuTimeListMaxCount){
            GameSlot.shousu_time.RemoveAt(0);
            
            shousuText.text="每秒点击次数="+GameSlot.ClickPerSecond;
        }
        // Checked on every click, not only when the list is full; each click at or above
        // MaxClickPerSecond adds a warning bullet 200 units above forgeErrorPosition.
        if(GameSlot.ClickPerSecond>=GameSlot.MaxClickPerSecond){
            Debug.Log("GameSlot.ClickPerSecond = "+GameSlot.ClickPerSecond);
                
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
            SentenceBank.GetStr("click_too_fast", "", ""), 30,new Color(0.7f,0.2f,0.2f), 
            forgeErrorPosition+new Vector3(0,200,0), "cps", 
            0.5f,true));
        }
        }
        }
    
    /// <summary>
    /// Counts prePositionCD down by frame time and clears prePositionId once, on the frame the
    /// timer crosses zero. After that the timer stays at or below zero, so the id is not cleared
    /// again until the timer is set above zero.
    /// </summary>
    void UpdatePrePositionCD(){
        if(prePositionCD>0){
            prePositionCD-=Time.deltaTime;
            if(prePositionCD<=0){
                prePositionId=0;
            }
        }
    }
    /// <summary>
    /// Starts a faded backdrop change at most once while GameSlot.hasSwitchedPlayingBack is false,
    /// and never while a change is already running. The currently shown layer is taken to be the
    /// first one, counting from 1, whose x scale is above 0.1. preSceneBackId stays 0 if no layer
    /// is shown.
    /// </summary>
    void SwitchPlayingBack(){
        if(!GameSlot.hasSwitchedPlayingBack && !isSwitchingPlayingBackCR){
            GameSlot.hasSwitchedPlayingBack = true;
            preSceneBackId = 0;
            for(int backId = 1; backId<=playingBackLayer_list.Count;backId++){
                if(playingBackLayer_list[backId-1].transform.localScale.x>0.1f){
                    preSceneBackId = backId;
                    break;
                }
            }
            // Fades only when the shown layer differs from the one the current sentence asks for;
            // otherwise the flag is set and nothing else happens.
            if(preSceneBackId != GameSlot.current_mss.scenePrefabSwitchInt[0]){
                
                isSwitchingPlayingBackCR = true;
                StopCoroutine("SwitchPlayingBackCR");
                StartCoroutine("SwitchPlayingBackCR");
            }
        }
    }

    /// <summary>
    /// Crossfades through black, about one second each way. The old layer is first forced visible
    /// and the new one hidden, the black mask then fades in, the layers swap while the screen is
    /// fully black, and the mask fades back out. Layer ids are 1-based, so nextId must be between 1
    /// and the layer count.
    /// </summary>
    IEnumerator SwitchPlayingBackCR(){
        int preId = preSceneBackId;
        int nextId = GameSlot.current_mss.scenePrefabSwitchInt[0];
        if(preId>0){
            // preId 0 means no layer was visible, so there is nothing to restore or later hide.
            playingBackLayer_list[preId-1].transform.localScale = Vector3.one;
        }
        playingBackLayer_list[nextId-1].transform.localScale = Vector3.zero;
        playingBackLayer_mask_image.color = new Color(0,0,0,0);
        float f;
        for(f = 0;f<=1;f+=Time.deltaTime){
            playingBackLayer_mask_image.color = new Color(0,0,0,f);
            yield return 0;
        }
        playingBackLayer_mask_image.color = new Color(0,0,0,1);
        if(preId>0){
            playingBackLayer_list[preId-1].transform.localScale = Vector3.zero;
        }
        playingBackLayer_list[nextId-1].transform.localScale = Vector3.one;
        for(f = 1;f>=0;f-=Time.deltaTime){
            playingBackLayer_mask_image.color = new Color(0,0,0,f);
            yield return 0;
        }
        playingBackLayer_mask_image.color = new Color(0,0,0,0);

        // Clearing this lets SwitchPlayingBack start another crossfade.
        isSwitchingPlayingBackCR = false;

    }

    /// <summary>
    /// Instant backdrop switch with no fade: hides every layer, then shows the one whose 1-based id
    /// the current sentence names.
    /// </summary>
    void UpdatePlayingBack(){
        
        int switchToId = GameSlot.current_mss.scenePrefabSwitchInt[0];
        for(int backId = 1; backId<=playingBackLayer_list.Count;backId++){
            playingBackLayer_list[backId-1].transform.localScale = Vector3.zero;
        }
        playingBackLayer_list[switchToId-1].transform.localScale = Vector3.one;


    }

    /// <summary>
    /// Per-frame sentence state machine: toNext, then bubbleShift (or straight to reading for type
    /// 3), then reading, then wait, then the next sentence. currentSentenceTime is the countdown
    /// for the current state. It is reduced by frame time plus RealReadRushPower, so a rush value
    /// speeds every stage.
    /// </summary>
    void UpdateShowStorySpeak(){
        // While a switch into paragraph mode is pending, the sentence does not advance;
        // UpdateShowStoryParagraph clears this flag.
        if(GameSlot.toChangeFromPlayingToStory){
            return;
        }
        // Speech bubbles are removed on every frame spent in playing_story state.
        if(GameStatus.CurrentSceneState == SceneState.playing_story){
            ClearAllBubble();
            
        }
        if(GameSlot.currentSentenceState == SentenceState.toNext){
            // Type 3 sentences only enter reading once toContinueStory is set, and they skip the
            // bubble shift; until then this branch returns every frame.
            if(GameSlot.current_mss.sentenceType == 3){
                if(GameSlot.toContinueStory){
                    GameSlot.currentSentenceState = SentenceState.reading;
                    GameSlot.currentSentenceTime = GameSlot.textFlowTime ;
                }
                return;
            }else{
                // Other types create the new bubble, or a chapter card for type 5, and then time
                // the shift with bubbleShiftInTime.
                CheckNewSpeakBubble();
                GameSlot.currentSentenceState = SentenceState.bubbleShift;
                GameSlot.currentSentenceTime = GameSlot.bubbleShiftInTime;
                return;
            }
        }
        
        // && binds tighter than ||: types 1, 3 and 5 always count down, while types 2 and 4 count
        // down only when justEndOfPart is false.
        if(GameSlot.current_mss.sentenceType == 1 
            || GameSlot.current_mss.sentenceType == 3 
            || GameSlot.current_mss.sentenceType == 2 && !GameSlot.justEndOfPart
            || GameSlot.current_mss.sentenceType == 4 && !GameSlot.justEndOfPart
            || GameSlot.current_mss.sentenceType == 5 ){
            
            // In manual read mode the wait state is frozen until RushReadStory zeroes the timer;
            // every other state always counts down.
            if(GameSlot.currentSentenceState != SentenceState.wait || !GameSlot.IsRealManualRead){
                GameSlot.currentSentenceTime -= Time.deltaTime+GameSlot.RealReadRushPower;
            }
            
            if(GameSlot.currentSentenceTime<=0){
                if(GameSlot.currentSentenceState == SentenceState.bubbleShift){
                    if(GameSlot.current_mss.sentenceType == 1){
                        // The last shift frame may have left the timer above zero, so it is pinned
                        // to 0 and the layout is drawn once more to land every bubble exactly on
                        // its final slot.
                        GameSlot.currentSentenceTime = 0;
                        UpdateFadeOutSpeakBubbles();
                    }
                    GameSlot.currentSentenceState = SentenceState.reading;
                    GameSlot.currentSentenceTime = GameSlot.textFlowTime ;

                    if(GameSlot.current_mss.sentenceType == 1){
                        // After the shift only five bubbles stay on screen; the sixth slot is
                        // dropped here.
                        ClearFarBubble();
                    }

                    if(GameSlot.current_mss.sentenceType == 5){
                        // Type 5 reads for 2 seconds longer than textFlowTime.
                        GameSlot.currentSentenceTime  += 2f;
                    }

                }else if(GameSlot.currentSentenceState == SentenceState.reading){
                    
                    if(GameSlot.current_mss.sentenceType == 1){
                            
                        // The reveal can stop short of the full text on its last frame, so the
                        // complete string is written when reading ends.
                        bubbleUnitArray[0].sentenceText.text = bubbleUnitArray[0].fullStr;
                    }else if(GameSlot.current_mss.sentenceType == 3){
                        // A non-empty speaker is shown as the paragraph title; only speakerless
                        // lines show Sentence in the body.
                        if(GameSlot.current_mss.speaker != ""){
                            storyParagraphTitleStrText.text = GameSlot.current_mss.speaker;
                        }else{
                            storyParagraphStrText.text = GameSlot.current_mss.Sentence;
                        }
                    }
                    GameSlot.currentSentenceState = SentenceState.wait;
                    // msAfterSentence is in milliseconds; for example 800 gives a 0.8 second wait.
                    GameSlot.currentSentenceTime = GameSlot.current_mss.msAfterSentence*0.001f;

                }else{
                    // When the wait ends, this advances to the next sentence, takes the sentence's
                    // automatic jump, or resolves a switch, in that order of priority.
                    if(!GameSlot.justEndOfPart){
                        GameSlot.currentSentenceId += 1;
                        GameSlot.StartNewSentence();
                    }else if(GameSlot.current_mss.canAutoJump){
                        GameSlot.StoryJumpTo(GameSlot.current_mss.autoJumpTo.x,GameSlot.current_mss.autoJumpTo.y,GameSlot.current_mss.autoJumpTo.z,false);
                        GameSlot.StartNewSentence();
                    }else if(GameSlot.HasSwitch){
                        GameSlot.CheckSwitchCase();
                    }
                    
                }
            }else{
                // While the timer is still running, this redraws the active animation: the bubble
                // slide during the shift, or the partial text while reading.
                if(GameSlot.current_mss.sentenceType == 1){
                        
                    if(GameSlot.currentSentenceState == SentenceState.bubbleShift){
                        
                        UpdateFadeOutSpeakBubbles();
                    }else if(GameSlot.currentSentenceState == SentenceState.reading){
                        
                        UpdateSpeakBubble();
                    }
                }
                else if(GameSlot.current_mss.sentenceType == 3){
                    if(GameSlot.currentSentenceState == SentenceState.reading){
                        UpdateSpeakParagraph();
                    }
                }
            }   

        }

        

        
    }

    /// <summary>
    /// Each call adds 0.025 to playerReadRushPower. In manual read mode it also zeroes the timer,
    /// so the next state-machine frame ends the current state at once.
    /// </summary>
    public void RushReadStory(){
        GameSlot.playerReadRushPower += 0.025f;
        if(GameSlot.IsRealManualRead){
            GameSlot.hasClickManualComplete = true;
            GameSlot.currentSentenceTime = 0;
        }
    }

    /// <summary>
    /// Consumes the story-to-playing flag once and starts the exit animation.
    /// </summary>
    void CheckExitStoryParagraph(){
        if(GameSlot.toChangeFromStoryToPlaying){
            GameSlot.toChangeFromStoryToPlaying = false;
            StartExitStoryParagraph();
        }
    }

    void StartExitStoryParagraph(){
        StopCoroutine("ExitStoryParagraphCR");
        StartCoroutine("ExitStoryParagraphCR");
    }

    /// <summary>
    /// Leaving paragraph mode lasts bubbleShiftInTime seconds, since fadeSpeed is its reciprocal;
    /// 0.5 s gives a speed of 2 and a half-second wait. Only after the wait are the playing UI
    /// restored, the paragraph layers collapsed and control returned.
    /// </summary>
    IEnumerator ExitStoryParagraphCR(){
        float fadeSpeed = 1f/GameSlot.bubbleShiftInTime;
        StartCoroutine("CurtainInOut", fadeSpeed);

            float f;
        for(f = 1;f>=0;f-=Time.deltaTime*fadeSpeed){
            yield return 0;
        }
        StopCoroutine("UnHidePlayingUIUnitsCR");
        StartCoroutine("UnHidePlayingUIUnitsCR", fadeSpeed);


        // An x scale of 0 hides the paragraph box while keeping y and z at 1.
        storyParagraphBackLayer.transform.localScale = new Vector3(0,1,1);
        storyParagraphBackBack.transform.localScale = new Vector3(0,1,1);

        GameStatus.canControl = true;

    }

    /// <summary>
    /// Consumes the playing-to-story flag, blanks both paragraph texts so stale text doesn't flash,
    /// and restarts the entry animation.
    /// </summary>
    void UpdateShowStoryParagraph(){
        if(GameSlot.toChangeFromPlayingToStory){
            GameSlot.toChangeFromPlayingToStory = false;

            storyParagraphStrText.text = "";
            storyParagraphTitleStrText.text = "";
            
			StopCoroutine("StoryParagraphAnimationCRFull");
			StartCoroutine("StoryParagraphAnimationCRFull");
            
            
        }
        
    }

    /// <summary>
    /// Runs the curtain and hides the playing UI over about one second at speed 1. It then swaps in
    /// the box background chosen by the 1-based diaBoxType, expands the paragraph layers and
    /// applies the sentence's colours.
    /// </summary>
    IEnumerator StoryParagraphAnimationCRFull(){
        float fadeSpeed = 1f;
			StartCoroutine("CurtainInOut", fadeSpeed);

			StopCoroutine("HidePlayingUIUnitsCR");
			StartCoroutine("HidePlayingUIUnitsCR", fadeSpeed);
        float f;
        for(f = 0f;f<=1;f+=Time.deltaTime*fadeSpeed){
            yield return 0;
        }
        // Any previous background is destroyed before a new one is made, so only one exists under
        // the layer.
        Destroy(storyParaBack);
        storyParaBack = null;
        storyParaBack = Instantiate(storyParaBackPrefab[GameSlot.current_mss.diaBoxType-1],storyParagraphBackLayer.transform);
        
        
        storyParagraphBackLayer.transform.localScale = new Vector3(1,1,1);
        storyParagraphBackBack.transform.localScale = new Vector3(1,1,1);
        
        storyParagraphTitleStrText.color = GameSlot.current_mss.speakerFontColor;
        storyParagraphStrText.color = GameSlot.current_mss.sentenceFontColor;




        // Putting the state machine into reading with a full textFlowTime starts the paragraph's
        // character reveal on the next frame.
        GameSlot.currentSentenceState = SentenceState.reading;
        GameSlot.currentSentenceTime = GameSlot.textFlowTime;
    }

    /// <summary>
    /// Each frame moves every panel's scale a fraction min(dt·15, 1) of the rest of the way to
    /// zero; at 60 fps that is a quarter per frame, an ease-out. After 1/speedScale seconds the
    /// scales are snapped to exactly zero.
    /// </summary>
    IEnumerator HidePlayingUIUnitsCR(float speedScale = 1f){
        float f;
            for(f = 0;f<=1;f+=Time.deltaTime*speedScale){
                playingPanelMission.transform.localScale = Vector3.Lerp(playingPanelMission.transform.localScale,Vector3.zero,Mathf.Min(Time.deltaTime * 15, 1));
                playingPanelItemCell.transform.localScale = Vector3.Lerp(playingPanelItemCell.transform.localScale,Vector3.zero,Mathf.Min(Time.deltaTime * 15, 1));
                playingPanelBagInfo.transform.localScale = Vector3.Lerp(playingPanelBagInfo.transform.localScale,Vector3.zero,Mathf.Min(Time.deltaTime * 15, 1));
                playingPanelPausePanel.transform.localScale = Vector3.Lerp(playingPanelPausePanel.transform.localScale,Vector3.zero,Mathf.Min(Time.deltaTime * 15, 1));
                yield return 0;
            }
            playingPanelMission.transform.localScale = Vector3.zero;
                playingPanelItemCell.transform.localScale = Vector3.zero;
                playingPanelBagInfo.transform.localScale = Vector3.zero;
                playingPanelPausePanel.transform.localScale = Vector3.zero;

    }

    /// <summary>
    /// Mirror of HidePlayingUIUnitsCR: eases each panel's scale toward one with the same per-frame
    /// fraction, then snaps to exactly one.
    /// </summary>
    IEnumerator UnHidePlayingUIUnitsCR(float speedScale = 1f){
        float f;
            for(f = 0;f<=1;f+=Time.deltaTime*speedScale){
                playingPanelMission.transform.localScale = Vector3.Lerp(playingPanelMission.transform.localScale,Vector3.one,Mathf.Min(Time.deltaTime * 15, 1));
                playingPanelItemCell.transform.localScale = Vector3.Lerp(playingPanelItemCell.transform.localScale,Vector3.one,Mathf.Min(Time.deltaTime * 15, 1));
                playingPanelBagInfo.transform.localScale = Vector3.Lerp(playingPanelBagInfo.transform.localScale,Vector3.one,Mathf.Min(Time.deltaTime * 15, 1));
                playingPanelPausePanel.transform.localScale = Vector3.Lerp(playingPanelPausePanel.transform.localScale,Vector3.one,Mathf.Min(Time.deltaTime * 15, 1));
                yield return 0;
            }
            playingPanelMission.transform.localScale = Vector3.one;
                playingPanelItemCell.transform.localScale = Vector3.one;
                playingPanelBagInfo.transform.localScale = Vector3.one;
                playingPanelPausePanel.transform.localScale = Vector3.one;

    }

    /// <summary>
    /// Slides the mission and item panels from their hidden to their shown positions over 0.7 s,
    /// with the same ease-out lerp. isHidingPanel is cleared only at the end.
    /// </summary>
    IEnumerator ShowPlayingUIItemAndMissionCR(){
            playingPanelMission.transform.localPosition = playingPanelMissionHidePosition;
            playingPanelItemCell.transform.localPosition = playingPanelItemCellHidePosition;
            float f;
            for(f = 0;f<=0.7f;f+=Time.deltaTime){
                playingPanelMission.transform.localPosition = Vector3.Lerp(playingPanelMission.transform.localPosition,playingPanelMissionShowPosition,Mathf.Min(Time.deltaTime * 15, 1));
                playingPanelItemCell.transform.localPosition = Vector3.Lerp(playingPanelItemCell.transform.localPosition,playingPanelItemCellShowPosition,Mathf.Min(Time.deltaTime * 15, 1));
                yield return 0;
            }
            playingPanelMission.transform.localPosition = playingPanelMissionShowPosition;
            playingPanelItemCell.transform.localPosition = playingPanelItemCellShowPosition;
            GameSlot.isHidingPanel = false;
            
    }

    /// <summary>
    /// Sets isHidingPanel at the start, then slides both panels from shown to hidden over 0.7 s and
    /// snaps them there.
    /// </summary>
    IEnumerator HidePlayingUIItemAndMissionCR(){
            GameSlot.isHidingPanel = true;
            playingPanelMission.transform.localPosition = playingPanelMissionShowPosition;
            playingPanelItemCell.transform.localPosition = playingPanelItemCellShowPosition;
            float f;
            for(f = 0;f<=0.7f;f+=Time.deltaTime){
                playingPanelMission.transform.localPosition = Vector3.Lerp(playingPanelMission.transform.localPosition,playingPanelMissionHidePosition,Mathf.Min(Time.deltaTime * 15, 1));
                playingPanelItemCell.transform.localPosition = Vector3.Lerp(playingPanelItemCell.transform.localPosition,playingPanelItemCellHidePosition,Mathf.Min(Time.deltaTime * 15, 1));
                yield return 0;
            }
            playingPanelMission.transform.localPosition = playingPanelMissionHidePosition;
            playingPanelItemCell.transform.localPosition = playingPanelItemCellHidePosition;
            
    }

    /// <summary>
    /// Reveal length is ceil(elapsed / seconds per character). For example, with msPerWord 50 and
    /// 0.12 s elapsed, ceil(2.4) gives 3 characters. The count must stay within the string's length
    /// for Substring to succeed.
    /// </summary>
    void UpdateSpeakParagraph(){
        float speakDecrease = GameSlot.textFlowTime - GameSlot.currentSentenceTime;
            if(GameSlot.current_mss.speaker != ""){
                storyParagraphTitleStrText.text = GameSlot.current_mss.speaker.Substring(0,Mathf.CeilToInt(speakDecrease/(GameSlot.current_mss.msPerWord*0.001f)));
                storyParagraphStrText.text = "";
            }else{
                storyParagraphStrText.text = GameSlot.current_mss.Sentence.Substring(0,Mathf.CeilToInt(speakDecrease/(GameSlot.current_mss.msPerWord*0.001f)));
                storyParagraphTitleStrText.text = "";
            }
    }

    /// <summary>
    /// Types out the newest bubble, slot 0, using that bubble's own speed in milliseconds per
    /// character, and keeps it at full scale; with no bubbles it does nothing.
    /// </summary>
    void UpdateSpeakBubble(){
        if(newBubbleList.Count<=0){
            return;
        }
        float speakDecrease = GameSlot.textFlowTime - GameSlot.currentSentenceTime;

            bubbleUnitArray[0].transform.localScale = new Vector3(1,1,1);
            bubbleUnitArray[0].sentenceText.text = bubbleUnitArray[0].fullStr.Substring(0,Mathf.CeilToInt(speakDecrease/(bubbleUnitArray[0].speed*0.001f)));
    }

    /// <summary>
    /// Lays out the six bubble slots from s = currentSentenceTime, which counts down during the
    /// shift; slot 0 is the newest and slot 5 the oldest.
    /// </summary>
    void UpdateFadeOutSpeakBubbles(){
        float speakDecrease = GameSlot.currentSentenceTime;
            // The oldest bubble shrinks from 0.7·s to nothing.
            if(bubbleArray[5]!=null)
            bubbleArray[5].transform.localScale = new Vector3(speakDecrease*0.7f,speakDecrease*0.7f,1);
        // Slots 2 to 4 stay at 0.7 scale and move down one bubbleHeight as s goes from 0.5 to 0.
        // For slot 2 the y offset runs from −h at s=0.5 to −2h at s=0.
        for(int BubbleId = 5;BubbleId>=3;BubbleId--){
            if(bubbleArray[BubbleId-1]!=null){
            bubbleArray[BubbleId-1].transform.localScale = new Vector3(0.7f,0.7f,1);
            bubbleArray[BubbleId-1].transform.localPosition = bubbleUnitArray[BubbleId-1].startPosition+new Vector3(displaySideWidth*bubbleUnitArray[BubbleId-1].displaySide,-(BubbleId-2)*bubbleHeight-(1-speakDecrease*2)*bubbleHeight,0);
            }
            }
            // The previous newest bubble shrinks from 0.7 + 0.3·s to 0.7, slides out to its side
            // by displaySideWidth and drops from y 0 to −h.
            if(bubbleArray[1]!=null){
            bubbleArray[1].transform.localScale = new Vector3(0.7f+speakDecrease*0.3f,0.7f+speakDecrease*0.3f,1);
            bubbleArray[1].transform.localPosition = bubbleUnitArray[1].startPosition+new Vector3((1-speakDecrease)*displaySideWidth*bubbleUnitArray[1].displaySide,-(1-speakDecrease*2)*bubbleHeight,0);}
            // The new bubble grows as (0.5 − s)·2, from 0 at s=0.5 to full size at s=0; at s=0.25
            // it is at half size.
            if(bubbleArray[0]!=null)
            bubbleArray[0].transform.localScale = new Vector3(((0.5f-speakDecrease)*2),((0.5f-speakDecrease)*2),1);
            
            
    }


    /// <summary>
    /// Type 5 spawns a chapter card 1000 units to the left and leaves it out of the bubble lists.
    /// Type 1 adds a bubble. All other types add nothing.
    /// </summary>
    void CheckNewSpeakBubble(){
        if(GameSlot.current_mss.sentenceType == 5){
            GameObject chapterBack = Instantiate(chapterBackPrefab,chapterStageLayer.transform);
            chapterBack.transform.localPosition = new Vector3(-1000,0,0);
            chapterBack.GetComponent<SpeakBubbleUnit>().StartAnimation(GameSlot.current_mss);
            return;
        }else if(GameSlot.current_mss.sentenceType != 1){
            return;
        }
        newBubbleList.Add(Instantiate(bubblePrefab[GameSlot.current_mss.diaBoxType-1],LayerSpeakCenter.transform) );
        // Its x is mirrored by the sentence's side value, so the same start position serves both
        // sides.
        newBubbleList[newBubbleList.Count-1].transform.localPosition = new Vector3(startBubblePosition[1].x*GameSlot.current_mss.side,startBubblePosition[1].y,startBubblePosition[1].z);
        bubbleUnitList.Add(newBubbleList[newBubbleList.Count-1].GetComponent<SpeakBubbleUnit>());
        bubbleUnitList[bubbleUnitList.Count-1].StartAnimation(GameSlot.current_mss);

        // newBubbleList and bubbleUnitList are kept in step, oldest first; over six entries the
        // oldest, at id 1, is destroyed.
        if(newBubbleList.Count>6){
            ClearBubble(1);
        }

        // Shifts every slot one place toward the end, dropping the last slot's reference, so the
        // new bubble can take slot 0.
        for(int to = bubbleArray.Length;to >=2 ; to--){
            bubbleArray[to-1] = bubbleArray[to-2];
            bubbleUnitArray[to-1] = bubbleUnitArray[to-2];
        }
        bubbleArray[0] = newBubbleList[newBubbleList.Count-1];
        bubbleUnitArray[0] = bubbleUnitList[bubbleUnitList.Count-1];
        
    }

    /// <summary>
    /// Keeps at most five live bubbles and empties slot 5 so the layout no longer moves it.
    /// </summary>
    void ClearFarBubble(){
            
            if(newBubbleList.Count>5){
                ClearBubble(1);
            }
            bubbleArray[5] = null;
            bubbleUnitArray[5] = null;

    }

    /// <summary>
    /// Any scene state outside this list of ten story and playing states removes every bubble.
    /// </summary>
    void CheckClear(){
        
        if(GameStatus.CurrentSceneState != SceneState.playing
            && GameStatus.CurrentSceneState != SceneState.playing_infopanel
            && GameStatus.CurrentSceneState != SceneState.playing_chapter
            && GameStatus.CurrentSceneState != SceneState.playing_historySentences
            && GameStatus.CurrentSceneState != SceneState.playing_loadlist
            && GameStatus.CurrentSceneState != SceneState.playing_pause
            && GameStatus.CurrentSceneState != SceneState.playing_savelist
            && GameStatus.CurrentSceneState != SceneState.playing_story 
            && GameStatus.CurrentSceneState != SceneState.volume_setting
            && GameStatus.CurrentSceneState != SceneState.transing
        ){

            ClearAllBubble();
        }

    }

    /// <summary>
    /// Walks from the end because ClearBubble removes by index, so the lower ids still to be
    /// visited do not shift; it then nulls all six slots.
    /// </summary>
    void ClearAllBubble(){
        
        for(int bubbleId = newBubbleList.Count;bubbleId>=1;bubbleId--){

        ClearBubble(bubbleId);
        }
        for(int bubbleId = 1;bubbleId<=6;bubbleId++){
            bubbleArray[bubbleId-1] = null;
            bubbleUnitArray[bubbleId-1] = null;
        }
    }

    /// <summary>
    /// Takes a 1-based id and destroys the bubble's object, removing the same index from both
    /// parallel lists. A destroyed Unity object compares equal to null, so slots still pointing at
    /// it are skipped by the null checks in the layout.
    /// </summary>
    void ClearBubble(int id){
        Destroy(newBubbleList[id-1]);
        newBubbleList[id-1] = null;
        newBubbleList.RemoveAt(id-1);
        bubbleUnitList[id-1] = null;
        bubbleUnitList.RemoveAt(id-1);
    }

    void CheckMissionComplete(){
        GameSlot.CheckMissionComplete();
        
    }

    /// <summary>
    /// A check mark takes priority over a fail mark. Both start methods clear missionListChanged,
    /// so the text is not restarted here; their coroutines retype it one second in.
    /// </summary>
    void CheckMissionDisplay(){
        if(GameSlot.missionCheckedToShow){
            StartShowCheckMark();
        }else if(GameSlot.missionFailedToShow){
            Debug.Log("failed mission");
            StartShowFailMark();
        }

        if(GameSlot.missionListChanged){
            
                
                    StartMissionTextShowing(GameSlot.GetMissionListStr());
                    
            
        }

        
    }

    

    /// <summary>
    /// Clears the change flag, resets the text colour and restarts the typing so a newer list
    /// replaces any reveal in progress.
    /// </summary>
    void StartMissionTextShowing(string str){
        GameSlot.missionListChanged = false;
        try{
            Color color;
            ColorUtility.TryParseHtmlString("#C1A387", out color);
            currentMissionText.color = color;
        }catch{}

        StopCoroutine("MissionTextShowing");
        StartCoroutine("MissionTextShowing", str);
    }

    /// <summary>
    /// Types the text at 0.15 s per character, so 10 characters take 1.5 s; at f = 0.31 it shows
    /// ceil(2.07) = 3 characters. hasCompleteMissionShowing stays false until a run finishes,
    /// including after a restart.
    /// </summary>
    IEnumerator MissionTextShowing(string str){
        GameSlot.hasCompleteMissionShowing = false;
        float f;
        for(f = 0;f<=str.Length*0.15f;f+=Time.deltaTime){
            currentMissionText.text = str.Substring(0,Mathf.CeilToInt(f/0.15f));
            yield return 0;
        }
        GameSlot.hasCompleteMissionShowing = true;
    }

    


    void StartShowCheckMark(){
        GameSlot.missionCheckedToShow = false;
        GameSlot.missionListChanged = false;
        StopCoroutine("ShowingCheckMark");
        StartCoroutine("ShowingCheckMark");
    }

    /// <summary>
    /// Over 0.5 s the mark grows from 0 to full scale, holds for 0.5 s, then shrinks back to zero
    /// over 0.5 s. It wobbles ±20° throughout, following cos(time·10).
    /// </summary>
    IEnumerator ShowingCheckMark(){
        float f;
        for(f = 0;f<=0.5f;f+=Time.deltaTime){
            missionCheck.transform.localScale = new Vector3(f*2,f*2,1);
            missionCheck.transform.localRotation = Quaternion.Euler(0,0,20*Mathf.Cos(Time.time*10));
            yield return 0;
        }
        for(f = 0.5f;f<=1;f+=Time.deltaTime){
            missionCheck.transform.localScale = new Vector3(1,1,1);
            missionCheck.transform.localRotation = Quaternion.Euler(0,0,20*Mathf.Cos(Time.time*10));
            yield return 0;
        }
        // Halfway through, the mission list is fetched again and retyped, so the text reflects the
        // completed mission.
        StopCoroutine("MissionTextShowing");
        StartCoroutine("MissionTextShowing", GameSlot.GetMissionListStr());
        
        for(f = 1;f<=1.5f;f+=Time.deltaTime){
            missionCheck.transform.localScale = new Vector3((1.5f-f)*2,(1.5f-f)*2,1);
            missionCheck.transform.localRotation = Quaternion.Euler(0,0,20*Mathf.Cos(Time.time*10));
            yield return 0;
        }
        missionCheck.transform.localScale = Vector3.zero;
        
    }

    void StartShowFailMark(){
        GameSlot.missionFailedToShow = false;
        GameSlot.missionListChanged = false;
        StopCoroutine("ShowingFailMark");
        StartCoroutine("ShowingFailMark");
    }

    /// <summary>
    /// Same 1.5 s timeline as the check mark, using the fail mark, and it also retypes the mission
    /// list at the one-second point.
    /// </summary>
    IEnumerator ShowingFailMark(){
        float f;
        for(f = 0;f<=0.5f;f+=Time.deltaTime){
            missionFail.transform.localScale = new Vector3(f*2,f*2,1);
            missionFail.transform.localRotation = Quaternion.Euler(0,0,20*Mathf.Cos(Time.time*10));
            yield return 0;
        }
        for(f = 0.5f;f<=1;f+=Time.deltaTime){
            missionFail.transform.localScale = new Vector3(1,1,1);
            missionFail.transform.localRotation = Quaternion.Euler(0,0,20*Mathf.Cos(Time.time*10));
            yield return 0;
        }
        
        StopCoroutine("MissionTextShowing");
        StartCoroutine("MissionTextShowing", GameSlot.GetMissionListStr());
        for(f = 1;f<=1.5f;f+=Time.deltaTime){
            missionFail.transform.localScale = new Vector3((1.5f-f)*2,(1.5f-f)*2,1);
            missionFail.transform.localRotation = Quaternion.Euler(0,0,20*Mathf.Cos(Time.time*10));
            yield return 0;
        }
        missionFail.transform.localScale = Vector3.zero;
        
    }

    /// <summary>
    /// Only zeroes GameSlot.missionCompleteCheckCD; any effect comes from the code that reads that
    /// value.
    /// </summary>
    public void GiveUpStoryMission(){
        GameSlot.missionCompleteCheckCD = 0;
    }
    


    /// <summary>
    /// Resets all three buttons to std_color_1 background and std_color_2 text, then inverts the
    /// colours of the chosen one. Modes 1, 2 and 3 select mixture, combine_first and feed_first;
    /// any other value leaves the mode unchanged and no button highlighted.
    /// </summary>
    public void SwitchCombineMode(int mode){
        for(int i = 1;i<=3;i++){
            btn_combine_mode_image[i-1].color = std_color_1;
            btn_combine_mode_str_text[i-1].color = std_color_2;
        }
        if(mode == 1){
            GameStatus.currentCombineMode = CombineBtnMode.mixture;
            btn_combine_mode_image[0].color = std_color_2;
            btn_combine_mode_str_text[0].color = std_color_1;
        }else if(mode == 2){
            GameStatus.currentCombineMode = CombineBtnMode.combine_first;
            btn_combine_mode_image[1].color = std_color_2;
            btn_combine_mode_str_text[1].color = std_color_1;
        }else if(mode == 3){
            GameStatus.currentCombineMode = CombineBtnMode.feed_first;
            btn_combine_mode_image[2].color = std_color_2;
            btn_combine_mode_str_text[2].color = std_color_1;
        }
    }

    /// <summary>
    /// Mode 1 sets the buy state and shows the refresh button. Mode 2 sets the sell state and shows
    /// the layout save and load buttons only while currentAbyssStageId is 0 or less. The shop info
    /// is refreshed for every mode value.
    /// </summary>
    public void SwitchShopMode(int mode){
        for(int i = 1;i<=2;i++){
            shopBtnImage[i-1].color = COAbyssShop.shop_color_1;
            shopBtnStrText[i-1].color = COAbyssShop.shop_color_2;
            shopBtnIconImage[i-1].color = COAbyssShop.shop_color_2;
        }
        if(mode == 1){
            GameStatus.CurrentSceneState = SceneState.abyss_shop_buy;
            shopBtnImage[0].color = COAbyssShop.shop_color_2;
            shopBtnStrText[0].color = COAbyssShop.shop_color_1;
            shopBtnIconImage[0].color = COAbyssShop.shop_color_1;
            shopRefreshBtn.transform.localScale = Vector3.one;
            
            abyssStartLayoutSaveBtn.transform.localScale = Vector3.zero;
            abyssStartLayoutLoadBtn.transform.localScale = Vector3.zero;
        }else if(mode == 2){
            GameStatus.CurrentSceneState = SceneState.abyss_shop_sell;
            shopBtnImage[1].color = COAbyssShop.shop_color_2;
            shopBtnStrText[1].color = COAbyssShop.shop_color_1;
            shopBtnIconImage[1].color = COAbyssShop.shop_color_1;
            shopRefreshBtn.transform.localScale = Vector3.zero;
            if(GameSlot.dataBag.currentAbyssStageId<= 0){
                abyssStartLayoutSaveBtn.transform.localScale = Vector3.one;
                abyssStartLayoutLoadBtn.transform.localScale = Vector3.one;
            }else{
                abyssStartLayoutSaveBtn.transform.localScale = Vector3.zero;
                abyssStartLayoutLoadBtn.transform.localScale = Vector3.zero;
            }
        }
        UpdateShopItemInfo();
    }

    
    
}
