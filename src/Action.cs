/*
 * Holds the settings of one scripted action and applies them: Action.Make walks its serialized
 * fields in a fixed order, and each helper class below groups the settings for one kind of effect
 * and applies them through its own Check, Make or Set call. Most list steps skip null entries,
 * while single-object steps are gated by an on, set or shake flag, a non-null target, or a
 * non-None enum. The world helpers (cave, stakes, auditorium, underworld) are reached through
 * ActionsOverWorlds, and each returns at once unless its own on flag is true. Nothing is undone
 * between calls, so calling Make again reapplies the same steps.
 */
using System;
using UnityEngine;

/// <summary>
/// Marked Serializable so Unity saves its fields as part of whatever component holds an Action.
/// </summary>
[Serializable]
public class Action
{
    /// <summary>
    /// Only a label; Make never reads it.
    /// </summary>
    public string name = "No name assigned";
	/// <summary>
	/// Make tests only for None here: any other plotType on makeGlobalChange makes its Make run as
	/// the final step.
	/// </summary>
	public enum Plot{ None, DieFall, DieFallHit, DieInstant, ChangeScene, End, QuitNow, ExitToMainMenu, QuitGame };

    // Objects
    public BasicObject[] ownActivateBasicObjects;
    /// <summary>
    /// Applied after ownActivateBasicObjects, so an object in both lists ends deactivated.
    /// </summary>
    public BasicObject[] ownDeactivateBasicObjects;   
    /// <summary>
    /// Sets the ownUpdate flag to true on each object; turnOffBasicObjectsUpdate runs next and can
    /// clear it again.
    /// </summary>
    public BasicObject[] turnOnBasicObjectsUpdate;
    public BasicObject[] turnOffBasicObjectsUpdate;
    /// <summary>
    /// Each entry makes new copies of its source objects; the copies are made before
    /// destroyBasicObjects runs, so a source listed in both is copied first and then destroyed.
    /// </summary>
    public ActionsInstantiateBasicObjects[] instantiateBasicObjects;
    public BasicObject[] destroyBasicObjects;
    /// <summary>
    /// Entries are called without a null check, so every element must be assigned.
    /// </summary>
    public ActionsSectors[] sectors;
    public ActionsChangeParent[] changeParent;

    // Map
    public ActionsOverMap map;
    /// <summary>
    /// Must always be assigned, because Make calls its Check directly and that in turn calls into
    /// all four world helpers.
    /// </summary>
    public ActionsOverWorlds worlds;

    // Player
    public ActionsOverPlayer player;

    // Characters
    public ActionsOverCharacters[] characters;

    // Create paths
    public PathManager[] createPaths;

    // Variables Modifiers
    public ActionVariablesModifier[] variablesModifiers;

    // Switches
    public ActionSwitchChangeState[] switches;

    // Triggers
    public Trigger[] checkTriggers;
    /// <summary>
    /// Only sets the checking flag; it does not run the trigger, and it applies after checkTriggers
    /// has already run in the same Make.
    /// </summary>
    public Trigger[] turnOnTriggersChecking;
    public Trigger[] turnOffTriggersChecking;
    /// <summary>
    /// Null entries are skipped.
    /// </summary>
    public ActionTriggerCounterAddPoints[] addPointsToTriggerCounter;

    // Areas
    public Area[] turnOnAreasChecking;
    public Area[] turnOffAreasChecking;

    // Timers
    public Timer[] resetTimers;
    /// <summary>
    /// A timer listed in resetTimers and here is first set to zero and then started.
    /// </summary>
    public Timer[] turnOnTimers;
    public Timer[] turnOffTimers;

    // Dynamic object
    public ActionSetDynamicObjectsCurrentCircuit[] setDynamicObjectsCurrentCircuit;
    /// <summary>
    /// Each listed object only has SetCurrentStartLocation called on it; no location value is
    /// stored in this class.
    /// </summary>
    public DynamicObject[] setDynamicObjectsCurrentStartLocation;
    public DynamicObject[] setDynamicObjectsCurrentEndLocation;
    public ActionSetDynamicObjectsNextCircuit[] setDynamicObjectsNextCircuit;
    /// <summary>
    /// Applied before turnOffDynamicObjectsCircuit, so an object in both ends with its circuit off.
    /// </summary>
    public DynamicObject[] turnOnDynamicObjectsCircuit;
    public DynamicObject[] turnOffDynamicObjectsCircuit;

    // Iteractive
    public Interactive[] turnOnInteractivesChecking;
    public Interactive[] turnOffInteractivesChecking;

    // Movable interactive
    public InteractiveMovable[] turnOnInteractivesMovablePhysics;
    public InteractiveMovable[] turnOffInteractivesMovablePhysics;

    // Items
    public ActionChangeItemMoment[] changeItemsMoment;

    // Shooters
    public Shooter[] shoot;
    /// <summary>
    /// Only one randomly chosen element fires per Make, and that element is not null-checked.
    /// </summary>
    public Shooter[] shootRandom;
    /// <summary>
    /// Each integer is handed as is to ShooterManager.ShootIndexed; entries are not filtered, so
    /// duplicates fire more than once.
    /// </summary>
    public int[] shootMapIndexed;

    // Sounds
    public ActionPlaySound[] playSounds;
    public ActionDropSound[] dropSounds;
    public ActionStopSound[] stopSounds;

    // Effects
    public ActionDropEffect[] dropEffects;
    public Effect[] turnOnEffects;
    public Effect[] turnOffEffects;

    // Videos
    public ActionOverVideos[] videos;

    // Scenary
    public ActionsOverScenary scenary;

    // Environment
    public ActionsEnvironment environment;

    // Camera
    public ActionCameraGoTo cameraGoTo;
    /// <summary>
    /// Runs its Make only when its on flag is set.
    /// </summary>
    public ActionCameraGoBackToPlayer cameraGoBackToPlayer;
    public ActionCameraFollowPlayer cameraFollowPlayer;
    public ActionCameraAnimate cameraAnimate;
    public ActionCameraChangeFollowLerp cameraChangeFollowLerp;

    // Animations
    public ActionAnimate[] animate;
    /// <summary>
    /// Runs only when its shake flag is set.
    /// </summary>
    public ActionShakeView shakeView;
    public ActionPushObjects pushObjects;

    // Flashes
    public FlashAttributes[] dropFlashes;

    // Shots
    public ActionDropShot[] dropShots;

    // Render settings
    public RenderSettingsChanger setRenderSettings;
    /// <summary>
    /// Runs after setRenderSettings, so when both are used, the original settings are what remain.
    /// </summary>
    public ActionSetOriginalRenderSettings setOriginalRenderSettings;

    // Cameras
    public ActionTurnOnCamera turnOnNewCamera;

    // Game speed
    public ActionSetGameSpeed setGameSpeed;
    /// <summary>
    /// Runs after setGameSpeed, so when both have set true, the reset wins.
    /// </summary>
    public ActionResetGameSpeed resetGameSpeed;

    // Music and Sounds
    public AudioSource playMusic;
    /// <summary>
    /// Gated by its own set flag; it runs after playMusic is started.
    /// </summary>
    public ActionChangeMusicVolume changeMusicVolume;
    public ActionResetMusicVolume resetMusicVolume;
    public ActionChangeAudioListeningLayer changeAudioListeningLayer;
  
    // Create objects
    public ActionCreateObjects[] createObjects;
    
    // Destroy objects
    public ActionDestroyObjects[] destroyObjects;
    
    // Set goals
    public ActionSetGoals[] setGoals;

    // Save check point
    public CheckPoint saveCheckPoint;
    
    // Save check point
    public ActionSaveCheckpoint saveCheckpoint;

    // Make change
    public ActionMakeGlobalChange makeGlobalChange;

    /// <summary>
    /// Runs every configured effect once, in the fixed order below. A later step can undo or
    /// override an earlier one, because each step is not reversed. For example, an object listed
    /// under both own activate and own deactivate ends deactivated, and a trigger listed under both
    /// turn on and turn off checking ends with checking false. The plot change runs last, so every
    /// effect above is applied before the scene can end or change. Every array field except videos
    /// and setGoals must be non-null, because their length is read without a check. In the same
    /// way, map, worlds, player, environment and every camera, shake, push, render, speed, music and
    /// global-change field must be assigned, because their members are read directly.
    /// </summary>
    public void Make()
    {
        // OWN ACTIVATE        
        for(int i = 0; i < ownActivateBasicObjects.Length; i ++){
            // Null slots are skipped here and in most list loops below, so arrays may contain
            // empty elements.
            if(ownActivateBasicObjects[i] != null){
                ownActivateBasicObjects[i].OwnActivate();
            }
        }   
        
        // OWN DEACTIVATE        
        for(int i = 0; i < ownDeactivateBasicObjects.Length; i ++){
            if(ownDeactivateBasicObjects[i] != null){
                ownDeactivateBasicObjects[i].OwnDeactivate();
            }
        }
        
        // TURN ON UPDATE
        for(int i = 0; i < turnOnBasicObjectsUpdate.Length; i ++){
            // Only sets the ownUpdate flag to true.
            if(turnOnBasicObjectsUpdate[i] != null){
                turnOnBasicObjectsUpdate[i].ownUpdate = true;
            }
        }
        
        // TURN OFF UPDATE
        for(int i = 0; i < turnOffBasicObjectsUpdate.Length; i ++){
            if(turnOffBasicObjectsUpdate[i] != null){
                turnOffBasicObjectsUpdate[i].ownUpdate = false;
            }
        }
        
        // INSTANTIATE BASIC OBJECTS
        for(int i = 0; i < instantiateBasicObjects.Length; i ++){
            // Copies are made here, before the destroy step that follows, so a freshly made copy
            // can be reached by later steps.
            if(instantiateBasicObjects[i] != null){
                instantiateBasicObjects[i].Check();
            } 
        }
                
        // DESTROY BASIC OBJECTS
        for(int i = 0; i < destroyBasicObjects.Length; i ++){
            if(destroyBasicObjects[i] != null){
                destroyBasicObjects[i].DestroyBasicObject();
            }
        }
        
        // SECTORS
        for(int i = 0; i < sectors.Length; i ++){
            // No null check here, so every element must be assigned.
            sectors[i].Check();
        }           
        
        // CREATE PATHS
        for(int i = 0; i < createPaths.Length; i ++){
            if(createPaths[i] != null){
                createPaths[i].CreateCells();
            }
        }           
        
        // MAKE VARIABLES MODICATIONS
        for(int i = 0; i < variablesModifiers.Length; i ++){
            // Like sectors, variable modifiers are called without a null check.
            variablesModifiers[i].Make();
        }                 
        
        // CHANGE PARENT
        for(int i = 0; i < changeParent.Length; i ++){
            // Reparenting runs after sectors and variables are handled, and before map, world and
            // player steps.
            changeParent[i].Check();
        }                           
        
        // MAP
        map.Check();
        
        // WORLDS
        worlds.Check();
        
        // PLAYER
        player.Check();
        
        // CHARACTERS
        for(int i = 0; i < characters.Length; i ++){
            // Characters are not null-checked, so each entry must be assigned.
            characters[i].Check();
        }
        
        // SWITCHES
        foreach(ActionSwitchChangeState actionSwitch in switches){
            // A null element in switches would fail at this call.
            actionSwitch.Make();
        }   
      
        // CHECK TRIGGER
        for(int i = 0; i < checkTriggers.Length; i ++){
            if(checkTriggers[i] != null){
                // Triggers are evaluated before any checking flag below is changed, so a turn on
                // or turn off in the same action only affects later checks.
                checkTriggers[i].CheckAndWork();
            }
        }         
        
        // TURN ON TRIGGER CHECKING
        for(int i = 0; i < turnOnTriggersChecking.Length; i ++){
            if(turnOnTriggersChecking[i] != null){
                // Applied before turn off, so a trigger in both lists ends with checking false.
                turnOnTriggersChecking[i].checking = true;
            }
        }
        
        // TURN OFF TRIGGER CHECKING
        for(int i = 0; i < turnOffTriggersChecking.Length; i ++){
            if(turnOffTriggersChecking[i] != null){
                turnOffTriggersChecking[i].checking = false;
            }
        }
        
        // ADD POINTS TO TRIGGER COUINT
        for(int i = 0; i < addPointsToTriggerCounter.Length; i ++){
            if(addPointsToTriggerCounter[i] != null){
                // Runs after checking flags are changed, so points added here meet the trigger's
                // updated checking state.
                addPointsToTriggerCounter[i].Check();                
            }
        }
        
        // TURN ON AREAS CHECKING
        for(int i = 0; i < turnOnAreasChecking.Length; i ++){
            if(turnOnAreasChecking[i] != null){
                turnOnAreasChecking[i].checking = true;
            }
        }
        
        // TURN OFF AREAS CHECKING
        for(int i = 0; i < turnOffAreasChecking.Length; i ++){
            if(turnOffAreasChecking[i] != null){
                turnOffAreasChecking[i].checking = false;
            }
        }
        
        // RESET TIMERS
        for(int i = 0; i < resetTimers.Length; i ++){
            if(resetTimers[i] != null){
                // Resetting comes before turn on and turn off, so a reset and started timer counts
                // from zero.
                resetTimers[i].timeCurrent = 0;
            }
        }               
        
        // TURN ON TIMERS
        for(int i = 0; i < turnOnTimers.Length; i ++){
            if(turnOnTimers[i] != null){
                // Applied before StopCounter, so a timer in both lists ends stopped.
                turnOnTimers[i].StartCounter();
            }
        }       
        
        // TURN OFF TIMERS
        for(int i = 0; i < turnOffTimers.Length; i ++){
            if(turnOffTimers[i] != null){
                turnOffTimers[i].StopCounter();
            }
        }
        
        // SET CURRENT CIRCUIT
        for(int i = 0; i < setDynamicObjectsCurrentCircuit.Length; i ++){
            if(setDynamicObjectsCurrentCircuit[i] != null){
                // The current circuit is set before its start and end locations, and before the
                // next circuit is chosen.
                setDynamicObjectsCurrentCircuit[i].Set();
            }
        }    
        
        // SET CURRENT START LOCATION
        for(int i = 0; i < setDynamicObjectsCurrentStartLocation.Length; i ++){
            if(setDynamicObjectsCurrentStartLocation[i] != null){
                setDynamicObjectsCurrentStartLocation[i].SetCurrentStartLocation();
            }
        }       

        // SET CURRENT END LOCATION
        for(int i = 0; i < setDynamicObjectsCurrentEndLocation.Length; i ++){
            if(setDynamicObjectsCurrentEndLocation[i] != null){
                setDynamicObjectsCurrentEndLocation[i].SetCurrentEndLocation();
            }
        }              
        
        // SET NEXT CIRCUIT
        for(int i = 0; i < setDynamicObjectsNextCircuit.Length; i ++){
            if(setDynamicObjectsNextCircuit[i] != null){
                setDynamicObjectsNextCircuit[i].Set();
            }
        }    
        
        // TURN ON CIRCUIT
        for(int i = 0; i < turnOnDynamicObjectsCircuit.Length; i ++){
            if(turnOnDynamicObjectsCircuit[i] != null){
                // Turn on runs before turn off, so an object in both lists ends with its circuit
                // off.
                turnOnDynamicObjectsCircuit[i].TurnOnCircuit();
            }
        }    
        
        // TURN OFF CIRCUIT
        for(int i = 0; i < turnOffDynamicObjectsCircuit.Length; i ++){
            if(turnOffDynamicObjectsCircuit[i] != null){
                turnOffDynamicObjectsCircuit[i].TurnOffCircuit();
            }
        }   
        
        // TURN ON INTERACTVES CHECKING
        for(int i = 0; i < turnOnInteractivesChecking.Length; i ++){
            if(turnOnInteractivesChecking[i] != null){
                // A listed interactive in both lists ends with checking false, since turn off runs
                // second.
                turnOnInteractivesChecking[i].checking = true;
            }
        }
        
        // TURN OFF INTERACTIVES CHECKING
        for(int i = 0; i < turnOffInteractivesChecking.Length; i ++){
            if(turnOffInteractivesChecking[i] != null){
                turnOffInteractivesChecking[i].checking = false;
            }
        }        
        
        // TURN ON INTERACTVES PHYSICS
        for(int i = 0; i < turnOnInteractivesMovablePhysics.Length; i ++){
            if(turnOnInteractivesMovablePhysics[i] != null){
                // Turn on physics runs first, so turn off wins for an object in both lists.
                turnOnInteractivesMovablePhysics[i].TurnOnPhysics();
            }
        }
        
        // TURN OFF INTERACTIVES PHYSICS
        for(int i = 0; i < turnOffInteractivesMovablePhysics.Length; i ++){
            if(turnOffInteractivesMovablePhysics[i] != null){
                turnOffInteractivesMovablePhysics[i].TurnOffPhysics();
            }
        }
        
        // CHANGE ITEM MOMENT
        foreach(ActionChangeItemMoment action in changeItemsMoment){
            // Each element is used without a null check.
            action.Set();
        }
        
        // SHOOT
        for(int i = 0; i < shoot.Length; i ++){
            if(shoot[i] != null){
                shoot[i].Shoot();
            }
        }                   
        
        // SHOOT RANDOM
        if(shootRandom.Length > 0){
            // UnityEngine.Random.Range with integers excludes the upper bound, so with 3 shooters
            // the index is 0, 1 or 2; the Length check keeps an empty array from reaching Range.
            shootRandom[UnityEngine.Random.Range(0, shootRandom.Length)].Shoot();
        }                   
        
        // SHOOT BY INDEX
        foreach(int index in shootMapIndexed){
            // Every index is passed on, even repeated ones.
            ShooterManager.ShootIndexed(index);
        }
                
        // PLAY SOUND
        for(int i = 0; i < playSounds.Length; i ++){
            if(playSounds[i] != null){
                // Sounds are played before drop and stop run, so a sound started here can be
                // stopped by a later entry.
                playSounds[i].Play();
            }
        } 
        
        // DROP SOUND
        for(int i = 0; i < dropSounds.Length; i ++){
            if(dropSounds[i] != null){
                dropSounds[i].Drop();
            }
        }     
        
        // STOP SOUND
        for(int i = 0; i < stopSounds.Length; i ++){
            if(stopSounds[i] != null){
                stopSounds[i].Stop();
            }
        }       
        
        // DROP EFFECT
        for(int i = 0; i < dropEffects.Length; i ++){
            if(dropEffects[i] != null){
                // Drop effects run before effects are shown and hidden.
                dropEffects[i].Drop();
            }
        }          
        
        // TURN ON EFFECT
        for(int i = 0; i < turnOnEffects.Length; i ++){
            if(turnOnEffects[i] != null){
                turnOnEffects[i].Show();
            }
        }         
        
        // TURN OFF EFFECT
        for(int i = 0; i < turnOffEffects.Length; i ++){
            if(turnOffEffects[i] != null){
                // Hide runs after Show, so an effect in both lists ends hidden.
                turnOffEffects[i].Hide();
            }
        }       
        
        // VIDEO
        if(videos != null){
            // videos is the only array here that may itself be null; it is then skipped.
            for(int i = 0; i < videos.Length; i ++){
                if(videos[i] != null){
                    videos[i].Make();
                }
            }
        }      
        
        // SCENARY
        if(scenary != null){
            // scenary may be null; environment below may not.
            scenary.Check();
        }

        // ENVIRONMENT
        environment.CheckAndWork();

        // CAMERA GO TO
        if(cameraGoTo.location != null){
            // Gated by having a location rather than an on flag.
            cameraGoTo.Make();
        }
        
        // CAMERA GO BACK TO THE PLAYER
        if(cameraGoBackToPlayer.on){
            cameraGoBackToPlayer.Make();
        }   

        // CAMERA FOLLOW PLAYER
        if(cameraFollowPlayer.on){
            cameraFollowPlayer.Make();
        }   

        // CAMERA ANIMATE
        if(cameraAnimate.on){
            cameraAnimate.Make();
        }
        if(cameraChangeFollowLerp.on){
            // The follow lerp change runs after go to, go back and animate camera steps.
            cameraChangeFollowLerp.Make();
        }       
        
        // ANIMATE OBJECT
        foreach(ActionAnimate action in animate){
            // Elements of animate are not null-checked.
            action.Make();
        }      
        
        // SHAKE VIEW
        if(shakeView.shake){
            shakeView.Make();
        }
        
        // PUSH OBJECTS
        if(pushObjects.on){
            pushObjects.Make();
        }
        
        // DROP FLASH
        for(int i = 0; i < dropFlashes.Length; i ++){
            if(dropFlashes[i] != null){
                // Each flash attribute set is passed to the object returned by Flash.Get(), one
                // call per entry.
                Flash.Get().Drop(dropFlashes[i]);
            }
        }
        
        // DROP SHOTS
        for(int i = 0; i < dropShots.Length; i ++){
            if(dropShots[i] != null){
                dropShots[i].Make();
            }
        }
        
        // RENDER SETTINGS
        if(setRenderSettings != null){
            // Gated by a null check on the changer, unlike the original settings step, which uses
            // its on flag.
            setRenderSettings.SetMain();
        }
        if(setOriginalRenderSettings.on){
            setOriginalRenderSettings.Make();
        }       
        
        // SET CAMERAS
        if(turnOnNewCamera.camera != null){
            // Gated by the camera field being assigned rather than an on flag.
            turnOnNewCamera.Make();
        }        
        
        // SET GAME SPEED
        if(setGameSpeed.set){
            // Both speed steps run when both are set, with reset last.
            setGameSpeed.Make();
        }        
        
        // RESET GAME SPEED
        if(resetGameSpeed.set){
            resetGameSpeed.Make();
        }
        
        // MUSIC
        if(playMusic != null){
            // Only a non-null source is handed to AudioManager.PlayMusic; the volume steps run
            // after it.
            AudioManager.PlayMusic(playMusic);
        }        
        if(changeMusicVolume.set){
            changeMusicVolume.Make();
        }     
        if(resetMusicVolume.set){
            resetMusicVolume.Make();
        }          
        if(changeAudioListeningLayer.set){
            // The listening layer change is the last audio step.
            changeAudioListeningLayer.Make();
        }
        
        // CREATE OBJECTS
        for(int i = 0; i < createObjects.Length; i ++){
            if(createObjects[i] != null){
                // Objects are created before the destroy step, so both can act in one Make.
                createObjects[i].Make();
            }
        }  
        
        // DESTROY OBJECTS
        for(int i = 0; i < destroyObjects.Length; i ++){
            if(destroyObjects[i] != null){
                destroyObjects[i].Make();
            }
        }   
        
        // SET GOALS
        if(setGoals != null){
            for(int i = 0; i < setGoals.Length; i ++){
                // setGoals may be null, but when present each element must be assigned, because it
                // is not null-checked.
                setGoals[i].Make();
            }
        }

        // SAVE CHECK POINT
        if(saveCheckPoint != null){
            // saveCheckPoint and saveCheckpoint are two different fields; both run when assigned,
            // this one first.
            saveCheckPoint.Save();
        }          
        
        // SAVE CHECKPOINT
        if(saveCheckpoint != null){
            // Saving happens after all other effects except the plot, so the saved state already
            // includes them.
            saveCheckpoint.Make();
        }
        
        // EXECUTE PLOT
        if(makeGlobalChange.plotType != Plot.None){
            // The plot change is applied last in Make.
            makeGlobalChange.Make();
        }
    }
}


/// <summary>
/// Copies each listed object, then optionally activates or deactivates each copy and reparents it
/// under the sectors of the current dynamic or static world, or under a chosen transform.
/// </summary>
[Serializable]
public class ActionsInstantiateBasicObjects
{
    // Obejcts to instantiate
    public BasicObject[] basicObjects;
    
    // Change way    
    public enum Change { None, Activate, Deactivate }
    /// <summary>
    /// None leaves each copy in the state Instantiate gives it.
    /// </summary>
    public Change change;
    
    // Location
    public enum Location { None, DynamicSectors, StaticSectors, Specific }
    /// <summary>
    /// None, or a missing world, sectors or specificLocation, leaves each copy at the scene root
    /// where Instantiate put it.
    /// </summary>
    public Location location;
    public Transform specificLocation;
    
    /// <summary>
    /// basicObjects and each element must be assigned, since neither is checked; each copy takes
    /// its source's world position and rotation.
    /// </summary>
    public void Check()
    {
        foreach(BasicObject basicObjectToInstantiate in basicObjects){
            
            // Instantiate
            BasicObject basicObjectInstantiated = UnityEngine.Object.Instantiate(basicObjectToInstantiate, basicObjectToInstantiate.transform.position, basicObjectToInstantiate.transform.rotation) as BasicObject;
            
            // Activation is applied before reparenting, so the copy is still at the scene root
            // when OwnActivate or OwnDeactivate runs.
            switch(change){
                case Change.Activate:
                    basicObjectInstantiated.OwnActivate();
                    break;
                    
                case Change.Deactivate:
                    basicObjectInstantiated.OwnDeactivate();
                    break;
            }   
            
            switch(location){
                case Location.DynamicSectors:
                    GameWorldDynamic gameWorldDynamic = GameController.GetDynamicWorld();
                    // With no dynamic world or no sectors, the reparent is skipped and the copy
                    // stays at the root.
                    if(gameWorldDynamic == null || gameWorldDynamic.sectors == null){
                        break;
                    }
                    // Assigning transform.parent keeps the world position, so the copy stays where
                    // its source was.
                    basicObjectInstantiated.transform.parent = gameWorldDynamic.sectors.transform;
                    break;
                    
                case Location.StaticSectors:
                    GameWorldStatic gameWorldStatic = GameController.GetStaticWorld();
                    if(gameWorldStatic == null || gameWorldStatic.sectors == null){
                        break;
                    }
                    // Same as the dynamic case but under the static world's sectors.
                    basicObjectInstantiated.transform.parent = gameWorldStatic.sectors.transform;
                    break;
                    
                case Location.Specific:
                    if(specificLocation != null){
                        // A null specificLocation leaves the copy unparented.
                        basicObjectInstantiated.transform.parent = specificLocation;
                    }                
                    break;
            } 
        }
    }    
}


/// <summary>
/// Applies one operation to every listed sector, passing the same influenceType to each.
/// </summary>
[Serializable]
public class ActionsSectors
{
    // Sectors to use
    public Sector[] sectors;
    
    // Type
    public enum Type { Activate, Deactivate, Destroy }
    /// <summary>
    /// One type per entry; to activate some sectors and destroy others, use separate entries in
    /// Action.sectors.
    /// </summary>
    public Type type;

    // Influence type
    public Sector.InfluenceType influenceType;
        
    public void Check()
    {
        // Every case skips null sectors but needs the sectors array itself assigned.
        switch(type){
            case Type.Activate:
                foreach(Sector sector in sectors){
                    if(sector != null){
                        sector.OwnActivate(influenceType);
                    }
                }
                break;
                
            case Type.Deactivate:
                foreach(Sector sector in sectors){
                    if(sector != null){
                        sector.OwnDeactivate(influenceType);
                    }                        
                }
                break;
                
            case Type.Destroy:
                foreach(Sector sector in sectors){
                    if(sector != null){
                        sector.DestroyBasicObject(influenceType);
                    }                            
                }
                break;
        }
    }  
}


/// <summary>
/// Moves every listed transform under one parent chosen by type.
/// </summary>
[Serializable]
public class ActionsChangeParent
{
    // Type
    public enum Type { Specific, DynamicSectors, StaticSectors }
    /// <summary>
    /// Picks where the new parent comes from; it is resolved once for all objects.
    /// </summary>
    public Type type;

    // Specific
    public Transform specific;
    
    // Objects
    public Transform[] objects;
    
    // Checck
    public void Check()
    {
        // Starts as null so that an unassigned specific, or a missing world, detaches the objects
        // to the scene root.
        Transform parent = null;
        
        // Specific
        if(type == Type.Specific){
            parent = specific;                            
        }
        
        // Dynamic sectors
        else if(type == Type.DynamicSectors){
            GameWorldDynamic currentGameWorldDynamic = GameController.GetDynamicWorld();            
            if(currentGameWorldDynamic != null){
                // The world's sectors field is assigned straight to a Transform, with no null
                // check on it.
                parent = currentGameWorldDynamic.sectors;
            }
        }
        
        // Static sectors
        else if(type == Type.StaticSectors){
            GameWorldStatic currentGameWorldStatic = GameController.GetStaticWorld();            
            if(currentGameWorldStatic != null){
                parent = currentGameWorldStatic.sectors;
            }      
        }
        
        // Change parent to objects
        for(int i = 0; i < objects.Length; i ++){
            if(objects[i] != null){
                // Setting parent keeps world position, so objects do not move on screen.
                objects[i].parent = parent;
            }            
        }    
    }    
}


/// <summary>
/// Sets a new current path on the map manager when on and setNewPath are both true.
/// </summary>
[Serializable]
public class ActionsOverMap
{
    /// <summary>
    /// When false, Check returns before looking up MapManager.
    /// </summary>
    public bool on;
    
    public bool setNewPath;
    public PathManager newPath;
    
    public void Check()
    {
        if(!on){
            return;
        }
        
        // With no MapManager found, the step does nothing.
        MapManager mapManager = MapManager.Get();
        
        if(mapManager == null){
            return;
        }
        
        if(setNewPath){
            // newPath is passed even when null.
            mapManager.SetPathCurrent(newPath);
        }
    }    
}


/// <summary>
/// Forwards to the four world helpers; each one decides alone whether to act.
/// </summary>
[Serializable]
public class ActionsOverWorlds
{    
    /// <summary>
    /// All four fields must be assigned, because Check calls into each without a null check.
    /// </summary>
    public ActionsOverWorldCave cave;
    
    public ActionsOverWorldStakes stakes;
    
    public ActionsOverWorldAuditorium auditorium;
    
    public ActionsOverWorldUnderworld underworld;

    public void Check()
    {
        // Cave, stakes, auditorium, then underworld, in that order.
        cave.Check();
        stakes.Check();
        auditorium.Check();
        underworld.Check();
    }   
}


/// <summary>
/// Turns torches and torch groups on or off when on is true.
/// </summary>
[Serializable]
public class ActionsOverWorldCave
{
    public bool on;
    public StakesTorch[] torchesToTurnOn;
    public StakesTorch[] torchesToTurnOff;
    public StakesTorchGroup[] groupOfTorchesToTurnOn;
    public StakesTorchGroup[] groupOfTorchesToTurnOff;
        
    public void Check()
    {
        if(!on){
            return;
        }
        
        // None of these four arrays or their elements are null-checked; single torches are handled
        // before groups, and turning on before turning off.
        for(int i = 0; i < torchesToTurnOn.Length; i ++){
            torchesToTurnOn[i].TurnOn();
        }
        
        for(int i = 0; i < torchesToTurnOff.Length; i ++){
            torchesToTurnOff[i].TurnOff();
        }
        
        for(int i = 0; i < groupOfTorchesToTurnOn.Length; i ++){
            groupOfTorchesToTurnOn[i].TurnOnTorches();
        }
        
        for(int i = 0; i < groupOfTorchesToTurnOff.Length; i ++){
            // Because group turn off runs last, a torch in a group being turned off ends off, even
            // if turned on above.
            groupOfTorchesToTurnOff[i].TurnOffTorches();
        }    
    } 
}


/// <summary>
/// Drives the stakes world pieces: torches, an optional player kill, bridge contacts, labyrinth
/// traps and house tortures.
/// </summary>
[Serializable]
public class ActionsOverWorldStakes
{
    public bool on;

    // Torches
    public StakesTorch[] torchesToTurnOn;
    /// <summary>
    /// Note the order in Check: single torches on, groups on, single torches off, groups off.
    /// </summary>
    public StakesTorchGroup[] groupOfTorchesToTurnOn;
    public StakesTorch[] torchesToTurnOff;
    public StakesTorchGroup[] groupOfTorchesToTurnOff;
    
    public enum KillPlayerType { None, LostSoulDarkness, LostSoulBridgeContact }
    /// <summary>
    /// Any value but None replaces the bridge, labyrinth and house steps with one kill call.
    /// </summary>
    public KillPlayerType killPlayer;
    
    // Bridge
    public StakesBridgeContact[] showBridgeContacts;
    public StakesBridgeContact[] hideBridgeContacts;
    
    // Labryrinth
    [Serializable] public class SetLabyrinthCurrentTrapGroup
    {
        /// <summary>
        /// When false, Check leaves the current trap group unchanged.
        /// </summary>
        public bool on;
        public StakesLabyrinthTrapGroup trapGroup;
        
        public void Check()
        {
            if(!on){
                return;
            }
            
            // trapGroup is passed even when null.
            StakesLabyrinthTrapManager.SetCurrentTrapGroup(trapGroup);
        }
    }
    public SetLabyrinthCurrentTrapGroup setLabyrinthCurrentTrapGroup;

    /// <summary>
    /// Applies one change to every listed trap group, with the same useEffect flag for each.
    /// </summary>
    [Serializable] public class ChangeLabyrinthTrapGroupsState
    {
        // Change
        public enum Change { Activate, ActivateAndDeactivate, Deactivate }
        /// <summary>
        /// Activate and ActivateAndDeactivate both call Activate, differing only in the first
        /// argument, false or true.
        /// </summary>
        public Change change;

        // Group of traps
        public StakesLabyrinthTrapGroup[] groupsOfTraps;
        
        // Effect
        public bool useEffect = true;
         
        public void Check()
        {
            // groupsOfTraps and its elements must be assigned, since neither is checked.
            foreach(StakesLabyrinthTrapGroup trapGroup in groupsOfTraps){
                switch(change){
                    case Change.Activate:
                        trapGroup.Activate(false, useEffect);
                        break;
                        
                    case Change.ActivateAndDeactivate:
                        trapGroup.Activate(true, useEffect);
                        break;
                        
                    case Change.Deactivate:
                        trapGroup.Deactivate(useEffect);
                        break;
                }
            }        
        }         
    }
    public ChangeLabyrinthTrapGroupsState[] changeLabyrinthGroupsOfTrapsState;
    
    /// <summary>
    /// Gives every listed trap group the same sequence index.
    /// </summary>
    [Serializable] public class ChangeLabyrinthTrapCurrentSequence
    {
        // Sequence index
        public int sequenceIndex;

        // Group of traps
        public StakesLabyrinthTrapGroup[] groupsOfTraps;
         
        public void Check()
        {
            foreach(StakesLabyrinthTrapGroup trapGroup in groupsOfTraps){
                // The index is passed on without a range check.
                trapGroup.SetCurrentSequenceIndex(sequenceIndex);           
            }        
        }         
    }    
    /// <summary>
    /// Each entry is applied in array order, so a group listed twice keeps the later index.
    /// </summary>
    public ChangeLabyrinthTrapCurrentSequence[] changeLabyrinthGroupsOfTrapsCurrentSequence;
    
    // House
    public StakesHouseTorture[] turnOnTortures;
    public StakesHouseTorture[] activateHouseTortures;
    
    /// <summary>
    /// Torch steps always run once on is true; the rest depends on killPlayer.
    /// </summary>
    public void Check()
    {
        if(!on){
            return;
        }        
        
        // Torches
        foreach(StakesTorch torchToTurnOn in torchesToTurnOn){
            torchToTurnOn.TurnOn();
        }
        foreach(StakesTorchGroup torchGroupToTurnOn in groupOfTorchesToTurnOn){
            torchGroupToTurnOn.TurnOnTorches();
        }

        foreach(StakesTorch torchToTurnOff in torchesToTurnOff){
            torchToTurnOff.TurnOff();
        }
        foreach(StakesTorchGroup torchGroupToTurnOff in groupOfTorchesToTurnOff){
            torchGroupToTurnOff.TurnOffTorches();
        }
        
        // Kill player
        switch(killPlayer){
            case KillPlayerType.LostSoulDarkness:
                StakesDarknessManager.KillPlayer();
                break;
                
            case KillPlayerType.LostSoulBridgeContact:
                StakesBridgeContactManager.KillPlayer();
                break;
                
            // Reached only for None.
            default:
                // Bridge
                foreach(StakesBridgeContact bridgeContact in showBridgeContacts){
                    bridgeContact.Show();
                }
                foreach(StakesBridgeContact bridgeContact in hideBridgeContacts){
                    bridgeContact.Hide();
                }
                
                // Labyrinth
                setLabyrinthCurrentTrapGroup.Check();
                foreach(ChangeLabyrinthTrapGroupsState trapState in changeLabyrinthGroupsOfTrapsState){
                    trapState.Check();
                }
                // Sequence indices are set after trap group states change.
                foreach(ChangeLabyrinthTrapCurrentSequence trapState in changeLabyrinthGroupsOfTrapsCurrentSequence){
                    trapState.Check();
                }
                
                // House
                foreach(StakesHouseTorture torture in turnOnTortures){
                    // Tortures are turned on before they are activated.
                    torture.TurnOn();
                }
                foreach(StakesHouseTorture torture in activateHouseTortures){
                    torture.Activate();
                }            
                break;
        }
    }   
}


/// <summary>
/// Adds power to one power core when on is true.
/// </summary>
[Serializable]
public class ActionsOverWorldAuditorium
{
    public bool on;
    
    public AuditoriumPowerCore addPowerToPowerCore;
    
    public void Check()
    {
        if(!on){
            return;
        }
        
        // Add power to power core
        if(addPowerToPowerCore != null){
            // Called once per Check, so each Make of the action adds power once.
            addPowerToPowerCore.AddPower();
        }         
    }    
}


/// <summary>
/// Turns sewer water pipes and pipe groups on or off, enables checking on experiment frame cores,
/// and sets frame slot items, when on is true.
/// </summary>
[Serializable]
public class ActionsOverWorldUnderworld
{
    public bool on;
    
    // Pipes and water
    public UnderworldSewerWaterPipe[] turnOnWaterPipes;
    public UnderworldSewerWaterPipe[] turnOffWaterPipes;
    /// <summary>
    /// Single pipes are handled before groups, turn on before turn off.
    /// </summary>
    public UnderworldSewerWaterPipeGroup[] turnOnWaterGroupOfPipes;
    public UnderworldSewerWaterPipeGroup[] turnOffWaterGroupOfPipes;    
    
    // Experiment frame
    public UnderworldExperimentFrameCore[] turnOnExperimentFramesCoreCheck; 
    /// <summary>
    /// Pairs a slot with the item type to write into it.
    /// </summary>
    [Serializable] public class SetExperimentFrameSlotItem
    {
        public UnderworldExperimentFrameSlot slot;
        public Item.Type itemType;
        
        public void Check()
        {
            // Writes the field directly; slot must be assigned.
            slot.currentItemType = itemType;
        }        
    }    
    public SetExperimentFrameSlotItem[] setExperimentFrameSlotsItem;
    
    // Check
    public void Check()
    {
        // Every array and element below is used without a null check.
        if(!on){
            return;
        }
        
        // Water pipes
        foreach(UnderworldSewerWaterPipe pipeToTurnOn in turnOnWaterPipes){
            pipeToTurnOn.TurnOn();
        }        
        foreach(UnderworldSewerWaterPipe pipeToTurnOff in turnOffWaterPipes){
            // Runs after the turn on loop, so a pipe in both lists ends off.
            pipeToTurnOff.TurnOff();
        }  
        
        // Group of water pipes
        foreach(UnderworldSewerWaterPipeGroup pipeGroupToTurnOn in turnOnWaterGroupOfPipes){
            pipeGroupToTurnOn.TurnOn();
        }        
        foreach(UnderworldSewerWaterPipeGroup pipeGroupToTurnOff in turnOffWaterGroupOfPipes){
            // Group turn off is the last pipe step, so it decides the final state of a group
            // listed twice.
            pipeGroupToTurnOff.TurnOff();
        }          
        
        // Experiment frame
        foreach(UnderworldExperimentFrameCore core in turnOnExperimentFramesCoreCheck){
            // Only the checking flag is set; nothing here turns it back off.
            core.checking = true;
        }  
        foreach(SetExperimentFrameSlotItem slotItem in setExperimentFrameSlotsItem){
            // Slot items are written after cores are set to check.
            slotItem.Check();
        }      
    }
}
